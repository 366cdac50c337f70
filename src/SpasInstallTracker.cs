using UnityEngine;

/// <summary>
/// 유니티 PlayerPrefs 클래스를 이용해 리퍼러(referrer;참조자) 스트링을 로컬에 저장한다.
/// </summary>
public class SpasInstallTracker : MonoBehaviour
{
    // 플레이어 프리피(PlayerPrefs)에서 리퍼러 스트링(문자열) 저장을 위한 키 이름(상수)
    public static readonly string ReferrerKey = "GOOGLE_PLAY_REFERRER_KEY";
    
    void Awake()
    {
        // The tracker survives scene loads, so it can still receive the referrer callback after
        // the first scene is unloaded.
        DontDestroyOnLoad( this );
    }

    void Start()
    {

    }

    void Update()
    {

    }

    /// <summary>
    /// SPAS 분석 SDK로 부터 리퍼러 스트링을 받아온다.
    /// </summary>
    /// <param name="referrer">리퍼러 스트링</param>
	public void OnReferrer(string referrer)
    {
        // 리퍼러 스트링을 로컬에 저장한다.
        PlayerPrefs.SetString( ReferrerKey, referrer );
    }

}
