/*
 * Loads special-offer definitions into a dictionary keyed by integer ID. The constructor picks the
 * source name and hands it to the inherited Load, and the Load(PList) override turns each entry's
 * nested plist into a SpecialOfferData by reading a fixed set of keys.
 */
using ElneFen.Data;
using System.Collections.Generic;
using System;
using UnityEngine;

namespace ElneFen.Logic
{
    [System.Serializable]
    public class SpecialOfferDataStorage : LogicDataStorageBase
    {
        private const string m_kPlistFileName = "SpecialOfferData";

        private Dictionary<int, SpecialOfferData> m_specialOfferDataDict;

        public SpecialOfferDataStorage(string path, bool useLocalData = false)
        {
            setDataType(useLocalData);
            // With local data the name is appended to path, so path needs a trailing separator;
            // otherwise only the bare name is passed.
            if (m_useLocalData)
            {
                Load(path +m_kPlistFileName);
            }
            else
            {
                Load(m_kPlistFileName);
            }
        }

        //properties
        public Dictionary<int, SpecialOfferData> SpecialOfferDataDict { get { return m_specialOfferDataDict; } }

        public override void Load(PList plist)
        {
            // Creates a fresh dictionary on each call, so a reload drops earlier entries.
            m_specialOfferDataDict = new Dictionary<int, SpecialOfferData>();

            foreach (var kvp in plist)
            {
                // Keys must parse as integers; a non-numeric key throws FormatException, and two
                // keys parsing to the same number make Add throw.
                int specialOfferDataID = int.Parse(kvp.Key);
                SpecialOfferData specialOfferData = SpecialOfferData.LoadFromPlist((PList)kvp.Value);
                m_specialOfferDataDict.Add(specialOfferDataID, specialOfferData);
            }
        }
    }

    [System.Serializable]
    public class SpecialOfferData
    {
        public enum OfferType
        {
            Normal = 1,
            IngameOffer = 2,
            NewUser = 3,
        };

        /// <summary>
        /// Holds one of the OfferType values as a plain int.
        /// </summary>
        public int type { get; set; }
        public string resource { get; set; }
        public int iapID { get; set; }
        public int prob { get; set; }
        public int closeDelay { get; set; }
        public int buyDelay { get; set; }
        public int order { get; set; }
        public DateTime start_time { get; set; }
        public DateTime end_time { get; set; }

        public static SpecialOfferData LoadFromPlist(PList plist)
        {
            // Every listed key is read, and the two date strings are parsed by Convert.ToDateTime
            // under the current culture's rules.
            var specialOfferData = new SpecialOfferData
            {
                type = (int)plist["type"],
                resource = (string)plist["resource"],
                iapID = (int)plist["iapID"],
                prob = (int)plist["prob"],
                order = (int)plist["order"],
                closeDelay = (int)plist["closeDelay"],
                buyDelay = (int)plist["buyDelay"],
                start_time = Convert.ToDateTime((string)plist["start_time"]),
                end_time = Convert.ToDateTime((string)plist["end_time"]),
            };
                return specialOfferData;
        }


    }
}
