using UnityEngine;

/// <summary>
/// 이지스 아크에서 사용중인 XButton 타입 재사용.
/// </summary>
public enum MessageXButtonType
{
    /// <summary>
    /// kInvaild is 0, the value of an unset field.
    /// </summary>
    kInvaild = 0,
    kOk,
    kCancel,
    kNo
}
