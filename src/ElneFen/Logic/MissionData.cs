using ElneFen.Data;

namespace ElneFen.Logic {
    /// <summary>
    /// One mission row. The reward amount is read from rewardValue rather than amount.
    /// </summary>
    public class MissionData {

        public int ID;
        public string name;         // 미션 명
        public string desc;         // 미션 설명
        public string icon;         // 미션 아이콘 이미지

        public int isOneLevel;      // 1레벨 미션 플래그, 1이면 초기 1레벨에 배치
        public GoalType goalType;
        public int goalCount;       // 목표 달성 숫자
        public int prerequisiteID;  // 선행 미션

        public int objectValue;     // 목표 번호에 해당하는 target의 ID
        public int displayValue;    // 보여줄 현재상황, 현재값이 100 넘어가도 100만 보여줘야함, 예를들면 '100개 모을때 마다' 같은 류의 미션 에서

        public int missionProb;
        public RewardData reward;

        /// <summary>
        /// goalType is unboxed straight to the enum, so the stored value must be a plist integer.
        /// </summary>
        public static MissionData LoadFromPlist(PList plist, int id) {
            return new MissionData() {
                ID = id,
                name = (string) plist["name"],
                desc = (string) plist["desc"],
                icon = (string) plist["icon"],
                isOneLevel = (int) plist["isOneLevel"],
                goalType = (GoalType) plist["goalType"],
                goalCount = (int) plist["goalCount"],
                prerequisiteID = (int) plist["prerequisiteID"],
                objectValue = (int) plist["objectValue"],
                displayValue = (int) plist["displayValue"],
                reward = new RewardData() {
                    RewardType = (int) plist["rewardType"],
                    RewardId = (int) plist["rewardID"],
                    RewardAmount = (int) plist["rewardValue"]
                },
                missionProb = (int) plist["missionProb"]
            };
        }
    }
}
