using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIDailyMissionPanel : MonoBehaviour
{
    [SerializeField]
    private UIMissionItem m_missionItemPrefab;

    [SerializeField]
    private Transform m_contents;

    [SerializeField]
    private UIAllMissionClear m_allMissionClearItem;

    /// <summary>
    /// Kept in the same order as the sorted data list so UpdateMissionItem can match by index.
    /// </summary>
    private List<UIMissionItem> m_createdMissionItems = new List<UIMissionItem>();
    
    /// <summary>
    /// 생성된 미션 아이템을 모두 제거하고, MissionManager의 Dictionary에 저장된 값을 이용해 새로 생성합니다.
    /// </summary>
    public void CreateMissionContent()
    {
        RemoveAll();

        if (MissionManager.Instance.MissionItemDataList == null || MissionManager.Instance.MissionItemDataList.Count == 0)
        {
            return;
        }

        // Sorts the shared list by mission ID in place, fixing the order both here and in later
        // index-based updates.
        MissionManager.Instance.MissionItemDataList.Sort((UIMissionItemData a, UIMissionItemData b) => { return a.MissionData.ID.CompareTo(b.MissionData.ID); });

        foreach(var pair in MissionManager.Instance.MissionItemDataList )
        {
            UIMissionItem missionItem = GameObject.Instantiate<UIMissionItem>(m_missionItemPrefab);
            // false keeps the prefab's local layout instead of its world position.
            missionItem.transform.SetParent(m_contents, false);
            m_createdMissionItems.Add(missionItem);
            missionItem.Setup(pair);
        }

        m_allMissionClearItem.UpdateUI();
    }
    
    /// <summary>
    /// 생성된 미션 아이템을 모두 유지한 채, 각 아이템에 연결에 있는 MissionItemData값을 이용해 새로 갱신합니다.
    /// 일일 퀘스트 후, 아이템의 데이터를 갱신해야하는 경우 호출합니다.
    /// </summary>
    public void UpdateMissionItem()
    {
        // A changed mission count cannot be matched by index, so everything is rebuilt.
        if( MissionManager.Instance.MissionItemDataList.Count != m_createdMissionItems.Count )
        {
            CreateMissionContent();
            return;
        }

        for(int i = 0; i < MissionManager.Instance.MissionItemDataList.Count; i++)
        {
            UIMissionItem missionItem = m_createdMissionItems[i];
            missionItem.Setup(MissionManager.Instance.MissionItemDataList[i]);
        }
        m_allMissionClearItem.UpdateUI();
    }

    /// <summary>
    /// 생성된 미션 아이템을 모두 제거합니다.
    /// </summary>
    public void RemoveAll()
    {
        foreach (Transform child in m_contents)
        {
            // Destroy is deferred to frame end, so old children remain under m_contents this frame
            // while new ones are added.
            Destroy(child.gameObject);
        }
        m_createdMissionItems.Clear();
    }
}
