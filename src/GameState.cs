public enum GameState
{
    /// <summary>
    /// Invalid is 0, the value of an unset field. Later states take implicit values in declaration
    /// order.
    /// </summary>
    Invalid = 0,
    Ready,
    /// <summary>
    /// 튜토리얼 단계
    /// </summary>
    Tutorial,
    /// <summary>
    /// 시작포션 아이템 설정 단계
    /// </summary>
    StartItemSetting,
    /// <summary>
    /// 캐릭터 스킬 발동 단계
    /// </summary>
    StartSkill,
    /// <summary>
    /// 인게임 일반적인 상태
    /// </summary>
    Playing,
    /// <summary>
    /// 인게임 도구 사용 단계
    /// </summary>
    UseItem,
    /// <summary>
    /// 인게임 조작 대기 단계
    /// </summary>
    ItemWaiting,
    /// <summary>
    /// 인게임 결과 대기 단계
    /// </summary>
    ItemProcessing,
    /// <summary>
    /// 인게임 결과 디스플레이 단계
    /// </summary>
    ItemDisplaying,
    /// <summary>
    /// 3BV_4.0 추가
    /// 캐릭터 사용 단계
    /// 인게임 결과 대기 단계
    /// </summary>
    SkillProcessing,
    /// <summary>
    /// Paused, GameOver and Clear take values 12, 13 and 14.
    /// </summary>
    Paused,
    GameOver,
    Clear
}
