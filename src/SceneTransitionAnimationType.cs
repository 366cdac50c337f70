using UnityEngine;

/// <summary>
/// 화면 전환 시에 적용할 애니메이션.
/// </summary>
public enum SceneTransitionAnimationType
{
    kInvalid = 0,
    kBasic,
    kFadeInOut,
    kBlur,
    kGray,
    /// <summary>
    /// Count is 5, the number of members before it, including kInvalid.
    /// </summary>
    Count
}
