using UnityEngine;
using DG.Tweening;

public class Sequences : MonoBehaviour
{
        public Transform target;

        void Start()
        {
                // Creates a sequence animating position, rotation and scale all at the same time
                Sequence s = DOTween.Sequence();
                s.Append(target.DOMoveY(2f, 1f));
                s.Join(target.DORotate(new Vector3(0, 135, 0), 1));
                s.Append(target.DOScaleY(0.2f, 1));
                // Duration() is 2 here (the joined move and rotate, then the scale), so the X move
                // spans the whole sequence.
                s.Insert(0f, target.DOMoveX(4, s.Duration()).SetRelative());
                // With an even count of Yoyo loops, the sequence ends back at its start state.
                s.SetLoops(4, LoopType.Yoyo);
        }
}
