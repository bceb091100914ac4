using DG.Tweening;
using UnityEngine;

public class Basics : MonoBehaviour
{
    public Transform cubeA;
    public Transform cubeB;

    void Start()
    {
        // Initialises DOTween with recycling off, safe mode on, and only errors logged.
        DOTween.Init(false, true, LogBehaviour.ErrorsOnly);

        // Tween Transform.position from current to (-2,2,0) in 1 second
        cubeA.DOMove(new Vector3(-2, 2, 0), 1)
            // Make it relative (can be chained in any position)
            .SetRelative()
            // Make it loop back and forth forever (can be chained in any position)
            .SetLoops(-1, LoopType.Yoyo);

        // Same tween, using DOTween class directly
        DOTween.To(() => cubeB.position, x => cubeB.position = x, new Vector3(-2, 2, 0), 1)
            .SetRelative().SetLoops(-1, LoopType.Yoyo);
    }
}
