#if UNITY_ANDROID
using UnityEngine;

public static class GPGSIds
{
    public const string achievement_send = "YOUR_ACHIEVEMENT_SEND_ID";
}
#endif
