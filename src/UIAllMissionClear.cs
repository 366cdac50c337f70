using UnityEngine;
using UnityEngine.UI;
using TMPro;

using BPProtocol;

/// <summary>
/// Shows the all-clear mission: progress, reward, and a gauge laid behind the reward button.
/// </summary>
public class UIAllMissionClear : MonoBehaviour 
{
    /// <summary>
    /// 미션 아이템의 보상 버튼, 전체 미션 완료시 표시
    /// 이 버튼 이미지를 이용해 달성 갯수와 전체 갯수에 프로그레스 바 형식으로 표현
    /// </summary>
    [SerializeField]
    private Image m_gauge;

    /// <summary>
    /// 전체 미션 완료 설명 텍스트
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI m_textCurrentMissionDescription;

    /// <summary>
    /// 전체 미션 달성 갯수
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI m_textCurrentMissionProgress;

    /// <summary>
    /// 전체 미션 총 갯수
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI m_textMaxMissionProgress;
    
    [SerializeField]
    private Image m_allCleared;

    [SerializeField]
    private Button m_rewardButton;

    /// <summary>
    /// 보상 재화 아이콘
    /// </summary>
    [SerializeField]
    private Image m_rewardCurrency;

    /// <summary>
    /// 보상 재화 갯수 텍스트
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI m_textRewardValue;

    /// <summary>
    /// Gauge width range in UI units; the minimum keeps a small progress visible.
    /// </summary>
    private const float fillBarWidthMin = 25f;
    private const float fillBarWidthMax = 310f;

    public void UpdateUI()
    {
        // With no missions loaded the panel keeps its old contents.
        if (MissionManager.Instance.MissionItemDataDict.Count == 0)
        {
            return; 
        }

        UIMissionItemData data = MissionManager.Instance.AllClearMission;
        m_textCurrentMissionDescription.text = LogicDataManager.Instance.StringBagStorage.GetString(data.MissionData.desc);
        m_textCurrentMissionProgress.text = data.CurrentMissionProgress.ToString();
        m_textMaxMissionProgress.text = data.MissionData.goalCount.ToString();

        m_rewardCurrency.sprite = SpriteManager.Instance.GetRewardSprite((RewardType)data.MissionData.reward.RewardType, data.MissionData.reward.RewardId, false);
        m_textRewardValue.text = string.Format("x{0}", data.MissionData.reward.RewardAmount);

        // The button and gauge use MaxMissionProgress while the label shows goalCount; both are
        // expected to match.
        UpdateRewardButton(data.CurrentMissionProgress, data.MaxMissionProgress, data.IsAlreadyCleared);
        UpdateGauge(data.CurrentMissionProgress, data.MaxMissionProgress);
    }

    /// <summary>
    /// 보상 버튼을 비활성화 할 것인지 결정합니다.
    /// 보상을 이미 보상 받음(Received == true)일 경우에는 버튼 대신 MissionCleared 텍스트가 표시됩니다.
    /// </summary>
    /// <param name="cur">미션의 현재 달성 횟수</param>
    /// <param name="max">미션의 보상 획득에 필요한 달성 횟수</param>
    /// <param name="isAlreadyClear">미션의 보상을 이미 받았는지 여부</param>
    private void UpdateRewardButton(int cur, int max, bool isAlreadyClear)
    {
        // A claimed reward replaces the button with the cleared mark; otherwise the button is
        // clickable only once cur reaches max.
        if (isAlreadyClear)
        {
            m_rewardButton.gameObject.SetActive(false);
            m_allCleared.gameObject.SetActive(true);
        }
        else
        {
            m_rewardButton.gameObject.SetActive(true);
            m_allCleared.gameObject.SetActive(false);

            if (cur >= max)
            {
                SetRewardButton(true);
            }
            else
            {
                SetRewardButton(false);
            }
        }
    }

    /// <summary>
    /// 보상 버튼에 깔린 게이지 이미지 파일에 width값을 조절해 프로그레스 바를 연출합니다.
    /// </summary>
    /// <param name="cur">미션의 현재 달성 횟수</param>
    /// <param name="max">미션의 보상 획득에 필요한 달성 횟수</param>
    private void UpdateGauge(int cur, int max)
    {
        // Zero progress hides the gauge instead of drawing the minimum width.
        if (cur == 0)
        {
            m_gauge.gameObject.SetActive(false);
        }
        else
        {
            // Width is cur/max of the full bar, clamped; e.g. 3 of 10 gives 93, and 1 of 20 gives
            // 15.5 raised to 25. max of 0 would divide by zero.
            m_gauge.rectTransform.SetSizeWithCurrentAnchors(UnityEngine.RectTransform.Axis.Horizontal, Mathf.Clamp(((float)cur / (float)max) * fillBarWidthMax, fillBarWidthMin, fillBarWidthMax));
            m_gauge.gameObject.SetActive(true);
        }
    }
    
    private void SetRewardButton(bool isInteractable)
    {
        m_rewardButton.interactable = isInteractable;

        if(isInteractable)
        {
            // Green reward text when claimable, brown when not.
            m_textRewardValue.color = new Color(70 / 255f,120 / 255f,0);
        }
        else
        {
            m_textRewardValue.color = new Color(185 / 255f,135 / 255f,54/255f);
        }
    }

    // 보상 버튼을 누르면 실행되는 함수
    public void TryGetReward()
    {
        // Only sends the request; the UI is updated elsewhere when the result arrives.
        BPNetworkManager.Instance.TryGetMissionReward(MissionManager.Instance.AllClearMission.MissionData.ID);
    }
}
