/*
 * Moves a target along a grid row from one off-screen side to the other. Awake finds the managers
 * and runs Init, which reserves a free row path from TargetGrid, puts the target at the path start
 * and offsets its sorting orders. SetTimer starts a linear move to the path end and spins any
 * wheels each frame. On arrival it reports a timeout and frees the row.
 */
using PeakyKnives;
using PeakyKnives.Managers;
using PeakyKnives.Objects;
using UnityEngine;
using DG.Tweening;

public class MovingTarget : Target {
    [SerializeField] private float wheelRadius;
    [SerializeField] private Transform[] wheels;

    private TargetManager targetManager;
    private AudioManager audioManager;

    private TargetGrid targetGrid;

    private LinePath linePath;

    /// <summary>
    /// Signed speed: positive when the path runs toward +x and negative otherwise, so the wheels
    /// turn with the direction of travel.
    /// </summary>
    private float velocity;

    private TweenCallback MoveUpdateCallback;

    public override int SortingOrder => linePath.orderInLayer;

    private void Awake() {
        audioManager = FindObjectOfType<AudioManager>();
        targetManager = FindObjectOfType<TargetManager>();

        Init();
    }

    public override void PartHit(TargetPart.PartType part) {
        targetManager.TargetHit(part, this);
        audioManager.PlayKnifeHitSound();
    }

    public override void SetTimer(float velocity) {
        if (linePath == null) return;
        isTimerSet = true;
        this.velocity = Mathf.Sign(linePath.endPoint.x - linePath.startPoint.x) * velocity;

        // Duration is distance divided by the unsigned speed; for example, a 12-unit path at speed
        // 3 takes 4 seconds.
        transform.DOLocalMove(linePath.endPoint, linePath.Distance / velocity)
            .SetEase(Ease.Linear).OnComplete(() => {
                targetManager.TargetTimeout();
                Disappear(.5f);
            })
            .OnUpdate(MoveUpdateCallback);
    }

    protected override void Init() {
        targetGrid = FindObjectOfType<TargetGrid>();

        linePath = targetGrid.GetMovingTargetPath();

        // When no row is free, the target removes itself, and the null check in SetTimer then
        // skips the move.
        if (linePath == null) {
            Destroy(gameObject);
            return;
        }

        transform.localPosition = linePath.startPoint;
        InitAppearance();

        if (wheels.Length > 0) MoveUpdateCallback = OnMoveUpdate;
    }

    private void OnMoveUpdate() {
        for (var i = 0; i < wheels.Length; i++) {
            // Rolling without slipping means angle equals distance over radius. With speed 2,
            // radius 0.5 and a 0.02 s frame, that gives 0.08 rad, about 4.6 degrees.
            wheels[i].Rotate(Vector3.forward, -velocity / wheelRadius * Time.deltaTime * Mathf.Rad2Deg);
        }
    }

    public override void Disappear(float delay = 0f) {
        Destroy(gameObject);
        // Frees every cell of the row that GetMovingTargetPath reserved.
        targetGrid.SetRowOccupied(linePath.rowNumber, false);
    }

    protected override void InitAppearance() {
        var rends = transform.GetComponentsInChildren<Renderer>();
        for (var i = 0; i < rends.Length; i++) {
            rends[i].sortingOrder += linePath.orderInLayer;
        }
    }

    private void OnDrawGizmosSelected() {
        for (var i = 0; i < wheels.Length; i++) {
            Gizmos.DrawWireSphere(wheels[i].position, wheelRadius);
        }
    }
}
