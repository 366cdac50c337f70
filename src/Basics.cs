using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Basics : MonoBehaviour
{
        public Transform cubeA;
        public Transform cubeB;

        void Start()
        {
                // ReSharper disable ConvertClosureToMethodGroup
                // ReSharper disable RedundantLambdaSignatureParentheses

                DOTween.Init(false, true, LogBehaviour.ErrorsOnly);

                // Shortcut-based tweening
                cubeA.DOMove(new Vector3(-2, 2, 0), 1).SetRelative().SetLoops(-1, LoopType.Yoyo);

                // Delegate-based tweening
                DOTween.To(() => cubeB.position, (x) => cubeB.position = x, new Vector3(-2, 2, 0), 1).SetRelative()
                       .SetLoops(-1, LoopType.Yoyo);
        }
}
