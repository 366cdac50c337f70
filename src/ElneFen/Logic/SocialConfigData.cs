/*
 * Holds social-feature cache settings, life sending and receiving limits, post expiry minutes and
 * a reset hour as int properties whose public setters let name-based reflection loaders fill them.
 */
using ElneFen.Data;

namespace ElneFen.Logic
{
    public class SocialConfigData
    {
        public int friendsCacheTime { get; set; }

        public int friendsCacheCount { get; set; }

        public int lifeSendDailyLimit { get; set; }

        public int lifeSendDailyLimitPerFriend { get; set; }

        public int lifeReceiveLimit { get; set; }

        public int lifeReceiveLimitPerFriend { get; set; }

        public int postExpiredMinute { get; set; }

        public int resetHour { get; set; }

    }
}
