/*
 * Holds a character id and builds its skill from the logic data tables on first use. Match
 * progress goes to that skill, and is silently dropped until SetSkill has produced one.
 */
using UnityEngine;
using ElneFen.Logic;
using ProtoBufClientData;

public class Character
{
	public int m_id;
	public string m_uid;
	private Skill m_skill;

	public Character() { }

	public Skill Skill { get { return m_skill; } }

	/// <summary>
	/// The first successful call looks up the skill through the character data for m_id. Later
	/// calls reset the cached skill instead of looking it up again. If no data exists, TryGetValue
	/// leaves info null and null is returned.
	/// </summary>
	public Skill SetSkill()
	{
		if (m_skill != null)
		{
			m_skill.Reset();
		}
		else
		{
			CharacterData info;
			if (!LogicDataManager.Instance.CharacterDataStorage.CharacterDataDict.TryGetValue(m_id, out info))
			{

			}
			if (info != null)
			{
				m_skill = LogicDataManager.Instance.SkillDataStorage.GetSkill(info.skill);
			}
		}
		return m_skill;
	}


	public void MatchProgress(System.Collections.Generic.List<Tile> matchedTiles)
	{
		if (m_skill == null)
			return;
		m_skill.MatchProgress(matchedTiles);
	}


	public void MatchProgress(TileKind kind, TileColorInfo color, int matchedCount)
	{
		if (m_skill == null)
			return;
		m_skill.MatchProgress(kind, color, matchedCount);
	}

}
