/*
 * Shows one character as a UI slot. Initialize looks up the character's data, skill and sprite by
 * id, fills the image, name and skill text, and starts with the image darkened and the selection
 * and count hidden. SetCount, AddCount and SubCount change the owned count, and each calls
 * RefreshCount to tint the image and show or hide the count. OnClick asks the network manager to
 * switch from the current character to this one, but only when the count is above zero.
 */
using ElneFen.Logic;
using PelbeLor.Library;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CharacterSlot : MonoBehaviour
{
    public Image       m_characterImage = null;
	public TextMeshProUGUI     m_countText      = null;
    public TextMeshProUGUI     m_name           = null;
    public TextMeshProUGUI     m_skill          = null;
    public Image   			   m_selection      = null;

    private int	m_count = 0;
    private int	m_id    = 0;

	public int Count
	{
		get { return m_count; }
	}

	public int	ID
	{
		get { return m_id; }
	}

    public void	Initialize(int id)
    {
        m_id = id;

        var characterData = LogicDataManager.Instance.CharacterDataStorage.GetCharacterData(m_id);
        var skillData     = LogicDataManager.Instance.SkillDataStorage.GetSkillData(characterData);
        var sprite        = SpriteManager.Instance.GetCharacterSprite(characterData.image);

        if (null != m_characterImage)
        {
            m_characterImage.sprite = sprite;
            // The black tint marks the character as unavailable until RefreshCount sees a positive
            // count.
            m_characterImage.color = Color.black;
            m_characterImage.SetNativeSize();
        }

        if (null != m_name)
        {
            m_name.text = LogicDataManager.Instance.StringBagStorage.GetString(characterData.name);
        }

        // When no skill data is found, the skill text keeps whatever it held before.
        if (null != skillData && null != m_skill)
        {
            m_skill.text = LogicDataManager.Instance.StringBagStorage.GetString(skillData.description);
        }

        if (null != m_selection)
        {
            m_selection.gameObject.SetActive(false);
        }

		if (null != m_countText)
		{
			m_countText.gameObject.SetActive(false);
		}
    }

    public void SetSelect(bool selected)
    {
        m_selection.gameObject.SetActive(selected);
    }
    
	public void AddCount()
    {
        m_count++;
		RefreshCount();
    }

	public void SetCount(int count)
	{
		m_count = count;
		RefreshCount();
	}

    public void SubCount()
    {
        m_count--;
		RefreshCount();
    }

	private void RefreshCount()
	{
		// A count of zero or below, such as -1 after SubCount from 0, darkens the image and hides
		// the count text.
		if (0 >= m_count)
		{
			m_characterImage.color = Color.black;

			if (null != m_countText)
			{
				m_countText.gameObject.SetActive(false);
			}
		}
		else
		{
			m_characterImage.color = Color.white;

			if (null != m_countText)
			{
				m_countText.gameObject.SetActive(true);
				m_countText.text = m_count.ToString();
			}
		}
	}

    public void OnClick()
    {
		if (0 >= m_count)
		{
			return;
		}

        var currentCharacter = ClientDataManager.Instance.GetCurrentCharacter();

        // If no character is currently set, 0 is sent as the current id.
        int currentID = 0;

        if (null != currentCharacter)
        {
            currentID = currentCharacter.m_id;
        }
        
        TMonoSingleton<BPNetworkManager>.Instance.ChangeCharacter(currentID, m_id);
    }
}
