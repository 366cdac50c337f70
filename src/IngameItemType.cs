public enum IngameItemType
{
	/// <summary>
	/// none is 0 and star is 8; the coupons are 9 and 10, and the clears are 11 and 12.
	/// </summary>
	none, 
	hammer, //망치
	magicWand, //마력의 지팡이
	cupid, //큐핏의 화살
	magicHat, //마술사 요술모자
	mirrorBall, //별무리
	missile, //missile
	bomb, //bomb
	star, //star
    NormalCoupon,
    PremiumCoupon,

    horizontalClear,
    verticalClear
    
}
