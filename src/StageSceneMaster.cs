/*
 * Sets up the stage scene by creating the StageMapManager singleton and turning on orientation
 * checks, then reports success with progress 1.
 */
using UnityEngine;
using System;
using DG.Tweening;
using PelbeLor.Library;

public class StageSceneMaster : MonoBehaviour
{
	Action<bool, float> RequestDungeonDatataskDone;

	public void StageSceneInitialze(Action<bool, float> taskDone)
	{
        TMonoSingleton<StageMapManager>.Create();
        TMonoSingleton<ScreenManager>.Instance.setCheckOrientation(true);
        taskDone(true, 1f);
    }
}
