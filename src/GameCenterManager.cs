/*
 * Signs the player into the social platform through Google Play Games and opens or updates
 * achievements. Before each sign-in attempt, authenticate configures and activates Play Games. The
 * outcome of that attempt is stored in AutoInitializeFlag, which Initialize reads to sign in again
 * automatically on later launches. ShowAchievementsUI and ReportAchievement go straight to
 * Social.Active when the local user is already authenticated, and otherwise sign in first.
 */
using UnityEngine;

using System;
using GooglePlayGames.BasicApi;

using PelbeLor.Library;

using UnityEngine.SocialPlatforms;
public class GameCenterManager : TMonoSingleton<GameCenterManager>
{
    private static Action<bool> s_asyncLoginAction;
    private static Action<bool> s_asyncLogoutAction;

    /// <summary>
    /// Stored in PlayerPrefs as 1 or 0 and reads false when the key was never written, so the first
    /// launch does not sign in automatically.
    /// </summary>
    public bool AutoInitializeFlag
    {
        get
        {
            return PlayerPrefs.GetInt("gamecentermanagerautoinitializeflag2", 0) == 1;
        }
        set
        {
            PlayerPrefs.SetInt("gamecentermanagerautoinitializeflag2", value ? 1 : 0);
        }
    }

    public override void Initialize()
    {
        // The empty callback means the outcome is used only to update AutoInitializeFlag inside
        // authenticate.
        if (AutoInitializeFlag == true)
        {
            authenticate((result) =>
            {

            });
        }
    }

    /// <summary>
    /// Every call rebuilds and activates the Play Games configuration before authenticating. The
    /// callback updates AutoInitializeFlag before forwarding the result, so a failed sign-in also
    /// turns automatic sign-in off for the next launch.
    /// </summary>
    void authenticate(Action<bool> result)
    {
        //GPGS를 초기화 한다
        initializeGPGS();


        Social.localUser.Authenticate((r) =>
        {
            AutoInitializeFlag = r;
            result.Invoke(r);
        });
    }

    public int GetSDKLevel()
    {
        // Reads the Android API level from android.os.Build.VERSION.SDK_INT through JNI.
        IntPtr versionClass = AndroidJNI.FindClass("android.os.Build$VERSION");
        IntPtr sdkIntField = AndroidJNI.GetStaticFieldID(versionClass, "SDK_INT", "I");
        int SDK_INT = AndroidJNI.GetStaticIntField(versionClass, sdkIntField);

        return SDK_INT;
    }

    void initializeGPGS()
    {
        // Stays 0 if the JNI lookup throws, which sends the code down the hide-popups branch
        // below.
        int apiLevel = 0;

        try
        {
            apiLevel = GetSDKLevel();
        }
        catch (Exception)
        {
        }


        if (apiLevel >= 26)     //Oreo(8.0) 이상에서는 HidePopup 없이 초기화
        {
            PlayGamesClientConfiguration clientConfig = new PlayGamesClientConfiguration.Builder()
                .Build();

            GooglePlayGames.PlayGamesPlatform.InitializeInstance(clientConfig);
        }
        else
        {

            PlayGamesClientConfiguration clientConfig = new PlayGamesClientConfiguration.Builder()
                .EnableHidePopups()   //HidePopup을 활성화 -> 게임 내에서 팝업이 처리되지 않도록 수정
                .Build();

            GooglePlayGames.PlayGamesPlatform.InitializeInstance(clientConfig);
        }

        GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
        // Activate the Google+ Play Games Services v2 API.
        GooglePlayGames.PlayGamesPlatform.Activate();
    }


    public override void Destroy()
    {
    }

    public void ShowAchievementsUI()
    {
        if (Social.localUser.authenticated == true)
        {
            Social.Active.ShowAchievementsUI();
        }
        else
        {
            // Opens the achievements screen only after a successful sign-in; a failed sign-in
            // shows nothing.
            authenticate((succees) =>
            {
                if (succees == true)
                {
                    Social.Active.ShowAchievementsUI();
                }

            });
        }


    }

    public void ReportAchievement(string achievementId, double progress, Action<bool> result)
    {
        if (Social.localUser.authenticated == true)
        {
            Social.Active.ReportProgress(achievementId, progress, result);
        }
        else if (AutoInitializeFlag == true)
        {
            authenticate((succees) =>
            {
                if (succees == true)
                {
                    Social.Active.ReportProgress(achievementId, progress, result);
                }

            });
        }
    }
}
