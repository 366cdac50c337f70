using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using PelbeLor.Library;

/// <summary>
/// Base for character skills: progress is counted from matched tiles and, for manual skills, capped
/// at tileNum; subclasses define the target and whether tiles are destroyed.
/// </summary>
public abstract class Skill
{
    protected SkillData m_skillData;

    // 한 턴에서 스킬 발동에 사용된 블럭의 누적 파괴 수
    protected int m_currentCount = 0;

    public abstract AffectTo Target();
    public abstract bool IsDestroySkill();

    /// <summary>
    /// 스킬 객체를 생성합니다.
    /// </summary>
    /// <param name="skillData">생성할 스킬 정보</param>
    public Skill(SkillData skillData)
    {
        m_skillData = skillData;
        m_currentCount = 0;
    }

    public int ID { get { return m_skillData.ID; } }
    /// <summary>
    /// 패시브 스킬인지 확인합니다.
    /// </summary>
    public bool IsPassive { get { if (m_skillData.invokeType == InvokeType.turn) return true; return false; } }
    /// <summary>
    /// 스타트형 스킬인지 확인합니다.
    /// </summary>
    public bool IsStartSkill { get { if(m_skillData.invokeType == InvokeType.start ) return true; return false; } }
    /// <summary>
    /// 액티브 스킬인지 확인합니다.
    /// </summary>
    public bool IsActive { get { return (m_skillData.invokeType == InvokeType.manual); } }
    /// <summary>
    /// 발동 방식을 반환합니다.
    /// </summary>
    public InvokeType InvokeType { get { return m_skillData.invokeType; } }
    /// <summary>
    /// 타일 종류를 반환합니다.
    /// </summary>
    public TileKind TargetTile { get { return m_skillData.targetTile; } }
    /// <summary>
    /// 타일 색상을 반환합니다.
    /// TargetTile가 normal 인 경우(normal 타일을 제거하는 스킬) 제거되는 색상을 반환합니다.
    /// TargetTile가 special 인 경우(스페셜 타일을 제거하는 스킬) 제거되는 특수 효과를 반환합니다.
    /// </summary>
    public TileColorInfo TargetTileColor { get { return m_skillData.targetColor; } }

    /// <summary>
    /// 매칭되었을 때 진행도를 갱신합니다.
    /// </summary>
    public virtual void MatchProgress(Tile matchedTile)
    {
        MatchProgress(matchedTile.m_kind, matchedTile.m_colorInfo, 1);

        UIGame gameUI = (UIGame)UIManager.Instance.GetUI(UIType.kGame);
        if (gameUI != null)
            gameUI.UpdateSkill(GetProgress());
    }

    public virtual void MatchProgress(TileKind matchedTileKind, TileColorInfo matchedTileColor, int count)
    {
        // Tiles destroyed by a skill while it is processing must not refill any skill's progress.
        if (GameManager.Instance.GameState == GameState.SkillProcessing)
            return;

        // A skill keyed to etc_allnormals counts every normal-family kind (normal, colorchanger,
        // timebomb); any other kind must match exactly.
        if (matchedTileKind == m_skillData.tileKind ||
            (m_skillData.tileKind == TileKind.etc_allnormals &&
            (matchedTileKind == TileKind.normal || 
            matchedTileKind == TileKind.normal_colorchanger ||
            matchedTileKind == TileKind.normal_timebomb)))
        {
            // A random tileColor accepts every color; otherwise the color must match or the tile
            // is ignored.
            if (m_skillData.tileColor != TileColorInfo.random && matchedTileColor != m_skillData.tileColor)
                return;

            m_currentCount += count;
            // Clamped so progress never exceeds 1. Example: tileNum 10, count 8, then a match of 4
            // leaves 10, not 12.
            m_currentCount = Mathf.Min(m_skillData.tileNum, m_currentCount);
        }
    }

    /// <summary>
    /// 매칭되었을 때 진행도를 갱신합니다.
    /// </summary>
    public virtual void MatchProgress(List<Tile> matchedTiles)
    {
        for (int i = 0; i < matchedTiles.Count; ++i)
        {
            if (matchedTiles[i] == null)
                continue;

            MatchProgress(matchedTiles[i].m_kind, matchedTiles[i].m_colorInfo, 1);
        }

        UIGame gameUI = (UIGame)UIManager.Instance.GetUI(UIType.kGame);
        if (gameUI != null)
            gameUI.UpdateSkill(GetProgress());
    }

    /// <summary>
    /// 스킬 발동 조건이 충족되었는 지 확인합니다.
    /// </summary>
    public virtual bool CanActivate()
    {
        // One roll per call, compared as a percentage: skillParam 30 fires when the roll is 0..29,
        // about 30% of the time.
        int randomPercentage = UnityEngine.Random.Range(0, 100);

        if (IsPassive)
        {
            if (randomPercentage < m_skillData.skillParam)
                return true;

            return false;
        }

        if (IsActive)
        {
            // Manual skills are deterministic: they are ready once the count reaches tileNum, with
            // no roll.
            if (m_currentCount >= m_skillData.tileNum)
                return true;

            return false;
        }

        if (IsStartSkill)
        {
            if (randomPercentage < m_skillData.skillParam)
                return true;

            return false;
        }

        return false;
    }

    public virtual bool ActivateForAll(TileBoard tileBoard, out List<Tile> tileList, out List<TileWrapper> tileWrapper, out List<TileUnderlay> tileUnderlay)
    {
        tileList = null;
        tileWrapper = null;
        tileUnderlay = null;

        return false;
    }

    /// <summary>
    /// 스킬을 발동합니다.
    /// </summary>
    public virtual IEnumerator Activate()
    {
        yield return null;
    }

    public virtual void Reset()
    {
        m_currentCount = 0;
    }

    /// <summary>
    /// Progress ratio for the UI; passive skills always show 0, and a zero tileNum returns 0
    /// instead of dividing by zero.
    /// </summary>
    public virtual float GetProgress()
    {
        if (IsPassive)
            return 0f;

        if (Mathf.Approximately(m_skillData.tileNum, 0))
            return 0f;

        return (float)m_currentCount / (float)m_skillData.tileNum;
    }

    public virtual IEnumerator ActivateStartSkill()
    {
        yield return null;
    }

    public void DecreaseSkillResource()
    {
        // Subtracts rather than resets, so progress reaches 0 here because the count is clamped to
        // tileNum.
        if (InvokeType == InvokeType.manual)
            m_currentCount -= m_skillData.tileNum;

        UIGame gameUI = (UIGame)UIManager.Instance.GetUI(UIType.kGame);
        if (gameUI != null)
            gameUI.UpdateSkill(this);
    }
}
