/// <summary>
/// InGameMessageBox에서 사용할 메시지 타입. 
/// 추가적으로 메시지가 필요할 시 변경.
/// </summary>
public enum BPMessageType
{
    /// <summary>
    /// kInvaild is 0, the value of an unset field.
    /// </summary>
    kInvaild = 0,
    kOk,
    kOkAndCancel,
    kOkNoCancel
}
