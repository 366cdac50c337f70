/*
 * One roulette slot. SetInformation stores a reward's type, id and amount and draws its sprite and
 * amount label. IsEqual compares that stored triple, so UIDailyReward can find which slot matches
 * a server result.
 */
using UnityEngine;
using UnityEngine.UI;
using PelbeLor.Library;
using BPProtocol;
using TMPro;


public class UIDailyRewardItem : MonoBehaviour
{
	[SerializeField] private Image m_image;
	[SerializeField] private TextMeshProUGUI m_text;

	private RewardType m_rewardType;
	private int m_typeID;
	private int m_amount;

	public bool IsEqual(RewardType type, int typeID, int amount)
	{
		if (m_rewardType == type &&
			m_typeID == typeID &&
			m_amount == amount)
		{
			return true;
		}

		return false;
	}

	public void SetInformation(RewardInfo rewardInfo)
	{
		m_rewardType = rewardInfo.RewardType;
		m_typeID = rewardInfo.TypeID;
		m_amount = rewardInfo.Amount;

		m_image.sprite = TMonoSingleton<SpriteManager>.Instance.GetRouletteRewardSprite(rewardInfo.RewardType, rewardInfo.TypeID);

		// An amount of 1 or less hides the label.
		if (rewardInfo.Amount <= 1)
		{
			m_text.gameObject.SetActive(false);
		}
		else
		{
			m_text.gameObject.SetActive(true);
		}

		// Gold and cash show the bare number, for example "500"; other types get an x prefix, for
		// example "x3".
		if (rewardInfo.RewardType == RewardType.kRewardTypeGold ||
			rewardInfo.RewardType == RewardType.kRewardTypeCash)
		{
			m_text.text = string.Format("{0}", rewardInfo.Amount);
		}
		else
		{
			m_text.text = string.Format("x{0}", rewardInfo.Amount);
		}
	}
}
