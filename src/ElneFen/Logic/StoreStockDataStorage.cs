/*
 * Loads store stock entries into a dictionary keyed by integer ID, using the same constructor and
 * Load(PList) flow as the special-offer storage. Each StoreStockData is read from a nested plist,
 * where the string "0" in a date or span field stands for no limit and any other value goes
 * through the TimeUtility digit-string parsers.
 */
using ElneFen.Data;
using System.Collections.Generic;
using System;

namespace ElneFen.Logic
{
    [System.Serializable]
    public class StoreStockDataStorage : LogicDataStorageBase
    {
        private const string m_kPlistFileName = "StoreStock";

        private Dictionary<int, StoreStockData> m_storeStockDataDict;

        public StoreStockDataStorage(string path, bool useLocalData = false)
        {
            setDataType(useLocalData);
            if (m_useLocalData)
            {
                Load(path + m_kPlistFileName);
            }
            else
            {
                Load(m_kPlistFileName);
            }
        }

        //properties
        public Dictionary<int, StoreStockData> StoreStockDataDict { get { return m_storeStockDataDict; } }

        public override void Load(PList plist)
        {
            // A fresh dictionary per call means a reload discards previous entries; non-numeric
            // keys, or keys parsing to the same number, throw.
            m_storeStockDataDict = new Dictionary<int, StoreStockData>();

            foreach (var kvp in plist)
            {
                int storeStockDataID = int.Parse(kvp.Key);
                StoreStockData storeStockData = StoreStockData.LoadFromPlist((PList)kvp.Value);
                m_storeStockDataDict.Add(storeStockDataID, storeStockData);
            }
        }
    }

    public class StoreStockData
    {
        public string name;
        public string description;

        public int priceType;
        public int priceValue;

        public int amount;

        public DateTime startDate;          //0 is always
        public DateTime expireDate;         //0 is no expired date    
        /// <summary>
        /// Both spans come from six-digit hour-minute-second strings, and "0" maps to
        /// TimeSpan.MaxValue.
        /// </summary>
        public TimeSpan period;
        public TimeSpan duration;

        /// <summary>
        /// Built from the rewardType, rewardId and amount keys of the same plist.
        /// </summary>
        public RewardData reward;

        public int limitStar;
        public int limitStage;

        public static StoreStockData LoadFromPlist(PList plist)
        {
            // The "amount" entry fills both amount and the reward's RewardAmount, so the two match
            // after loading; the dates use the twelve-digit year-to-minute format, with "0"
            // becoming DateTime.MinValue or MaxValue.
            var storeStockData = new StoreStockData
            {
                name = (string)plist["name"],
                description = (string)plist["description"],

                priceType = (int)plist["priceType"],
                priceValue = (int)plist["priceValue"],

                amount = (int)plist["amount"],
                startDate = (string)plist["startDate"] == "0" ? DateTime.MinValue : TimeUtility.GetDateTimeByTimeString((string)plist["startDate"]),
                expireDate = (string)plist["expireDate"] == "0" ? DateTime.MaxValue : TimeUtility.GetDateTimeByTimeString((string)plist["expireDate"]),
                period = (string)plist["period"] == "0" ? TimeSpan.MaxValue : TimeUtility.GetTimeSpanByTimeString((string)plist["period"]),
                duration = (string)plist["duration"] == "0" ? TimeSpan.MaxValue : TimeUtility.GetTimeSpanByTimeString((string)plist["duration"]),

                reward = new RewardData()
                {
                    RewardType = (int)plist["rewardType"],
                    RewardId = (int)plist["rewardId"],
                    RewardAmount = (int)plist["amount"],
                },

                limitStar = (int)plist["limitStar"],
                limitStage = (int)plist["limitStage"],
            };

            return storeStockData;
        }
    }
}
