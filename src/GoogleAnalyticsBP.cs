/*
 * Static entry points for stage and item events: stage clear, per-stage progress with boost flags
 * and item use counts, stage failure with four remaining clear conditions, start item use, cash
 * item use and free-text comments, each keyed by stage number.
 */
using ElneFen.Data;
using BPProtocol;
using BPProtocol.Utility;

using UnityEngine.SocialPlatforms;

/// <summary>
/// Every method is static and returns nothing, and all event data arrives as parameters, so nothing
/// is kept between calls apart from the read-only labels below.
/// </summary>
public static class GoogleAnalyticsBP
{
    /// <summary>
    /// Four read-only tier labels, from None up through gold.
    /// </summary>
    private static readonly string none = "None";
    private static readonly string bronze = "Bronze";
    private static readonly string silver = "Silver";
    private static readonly string gold = "gold";

    //스테이지 클리어
    public static void LogStageClear(int stageNum, int remainMoves, int score, int starRate, int continueCount, int playTime, PlayType stageType)
    {
    }

    //스테이지 진행 정보
    public static void LogStageProgress(PlayType stageType
        , bool useMissileBoost
        , bool useBombBoost
        , bool useCubeBoost
        , int oneClearItemUseCount
        , int colorClearItemUseCount
        , int changeColorItemUseCount
        , int shuffleItemUseCount
        , int createItemUseCount
        , int stageNum
        , string logType
        , int remainMoves
        , int score
        , int starRate
        , int continueCount
        , int playTime
        , int remainCondition1
        , int remainCondition2
        , int remainCondition3
        , int remainCondition4
        , string comment
        )
    {

    }

    //스테이지 실패
    public static void LogStageFail(int stageNum, int remainMoves, int score, int starRate, int continueCount, int remainClearCondition1, int remainClearCondition2, int remainClearCondition3, int remainClearCondition4, int playTime, PlayType stageType)
    {
    }

    //부스터 아이템 사용
    public static void LogUseStartItem(int stageNum, string startItemType)
    {
    }

    //캐쉬 아이템 사용
    public static void LogUseCashItem(int stageNum, int remainMoves, IngameItemType itemType)
    {
    }

    //풀팅 게임 버그제보
    public static void LogComment(int stageNum, string comment)
    {
    }



}
