/*
 * Runs a stationary target in one grid cell. Awake finds the managers and runs Init, which claims
 * a random free cell, moves the target there and offsets its sorting orders by the cell's layer.
 * SetTimer shrinks a timer bar from full width to zero, then reports a timeout and removes the
 * target. Hits go to TargetManager along with a sound.
 */
using PeakyKnives.Managers;
using UnityEngine;
using DG.Tweening;

namespace PeakyKnives.Objects {
    public class SimpleTarget : Target {
        [SerializeField] private Transform timerBarTransform;

        private AudioManager audioManager;
        private TargetManager targetManager;

        private TargetCell spawnCell;

        public override int SortingOrder => spawnCell.orderInLayer;

        private void Awake() {
            audioManager = FindObjectOfType<AudioManager>();
            targetManager = FindObjectOfType<TargetManager>();

            Init();
        }

        public override void PartHit(TargetPart.PartType part) {
            targetManager.TargetHit(part, this);
            audioManager.PlayKnifeHitSound();
        }

        public override void SetTimer(float time) {
            isTimerSet = true;
            timerBarTransform.parent.gameObject.SetActive(true);
            timerBarTransform.localScale = Vector3.one;

            // The shrink is linear, so the bar's width shows the fraction of time left.
            timerBarTransform.DOScaleX(0, time).OnComplete(() => {
                targetManager.TargetTimeout();
                Disappear(1f);
            }).SetEase(Ease.Linear);
        }

        protected override void Init() {
            spawnCell = FindObjectOfType<TargetGrid>().GetSimpleTargetPosition();

            transform.localPosition = spawnCell.position;
            InitAppearance();
        }

        public override void Disappear(float delay) {
            Destroy(gameObject);
            spawnCell.SetOccupied(false, delay);
        }

        protected override void InitAppearance() {
            var rends = transform.GetComponentsInChildren<Renderer>();
            for (var i = 0; i < rends.Length; i++) {
                // The offset is added rather than assigned, so the children keep their layering
                // relative to each other.
                rends[i].sortingOrder += spawnCell.orderInLayer;
            }
        }
    }
}
