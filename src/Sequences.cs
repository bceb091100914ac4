using DG.Tweening;
using UnityEngine;

public class Sequences : MonoBehaviour
{
    public Transform target;

    void Start()
    {
        // Create a sequence
        Sequence sequence = DOTween.Sequence();
        sequence.Append(target.DOMoveY(2, 1));
        // Join makes the rotation run alongside the Y move rather than after it.
        sequence.Join(target.DORotate(new Vector3(0, 135, 0), 1));
        // Appended after the first pair, so the sequence lasts 2 seconds. The X move below reads
        // that duration and spans all of it.
        sequence.Append(target.DOScaleY(.2f, 1));
        // Insert a tween that moves to... (inserted at 0 seconds)
        sequence.Insert(0, target.DOMoveX(4, sequence.Duration()).SetRelative());
        // Set the whole sequence to loop 4 times then reverse
        sequence.SetLoops(4, LoopType.Yoyo);
    }
}
