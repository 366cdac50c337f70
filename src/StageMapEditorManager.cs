using PelbeLor.Library;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using BPClient.Logic;


public class StageMapEditorManager : TMonoSingleton<StageMapEditorManager>
{
    [SerializeField]
    private GameObject m_messagePopup;

    private Dictionary<int, StageMapData> m_MapEditorDict = new Dictionary<int, StageMapData>();

    private void Start()
    {
        TMonoSingleton<StageMapEditorManager>.Create();
    }

    public override void Initialize()
    {
        
    }

    public override void Destroy()
    {
    }

    /// <summary>
    /// Adds one X and one Y entry per icon, inactive icons included, in hierarchy order, so the two
    /// lists stay paired by index.
    /// </summary>
    private void setIconData(StageMapData sData, Transform stageTrans)
    {
        MapEditorStageIcon[] iconList = stageTrans.GetComponentsInChildren<MapEditorStageIcon>(true);
        if(iconList != null)
        {
            foreach (MapEditorStageIcon eachIcon in iconList)
            {
                sData.StagePositionXList.Add(eachIcon.transform.localPosition.x);
                sData.StagePositionYList.Add(eachIcon.transform.localPosition.y);
            }
        }
    }

    /// <summary>
    /// Only direct children of stageTrans are recorded. GetComponentsInChildren also returns
    /// stageTrans and deeper objects, and the parent check filters those out.
    /// </summary>
    private void setPreFabData(StageMapData sData, Transform stageTrans, bool isBonusStage = false)
    {
        Transform[] prafabTrans = stageTrans.GetComponentsInChildren<Transform>(true);
        List<string> prefabNameList = isBonusStage ? sData.BonusPrefabList : sData.ObjectPrefabList;
        if (prafabTrans != null)
        {
            foreach (Transform eachPrefab in prafabTrans)
            {
                if(eachPrefab.parent == stageTrans )
                {
                    // Positions are stored only for bonus stages. Normal stages record names only.
                    if (isBonusStage)
                    {
                        sData.BonusPrefabXPosList.Add(eachPrefab.transform.localPosition.x);
                        sData.BonusPrefabYPosList.Add(eachPrefab.transform.localPosition.y);
                    }

                    prefabNameList.Add(eachPrefab.gameObject.name);
                }
            }
        }
    }

    public void OnClickSave()
    {
       
    }

    public void OnClickEventSave()
    {
        
    }

    private void openSavePopup()
    {
        m_messagePopup.gameObject.SetActive(true);
    }

    public void OnClickSaveCancel()
    {
        m_messagePopup.gameObject.SetActive(false);
    }

}
