/// <summary>
/// A narrower contract than IUI: it covers only back-press handling and the active check.
/// </summary>
public interface IUIPopUp
{
    /// <summary>
    /// UI 숨기기.
    /// </summary>
    /// <returns>
    /// true: UI 숨기기 성공.
    /// false: UI 숨기기 실패. 호출한 객체의 책임.
    /// </returns>
    bool OnBackPressed();

    bool IsActive();
}
