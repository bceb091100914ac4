/*
 * Moves a board between three vertical world positions with DOTween and scales its two knife
 * holders to match. Open and normal restore full scale and the demo holder's starting local
 * height; close shrinks both holders and drops the demo holder to local y 0. Each method either
 * snaps at once and calls onComplete immediately, or tweens every part with the same duration and
 * easing. In the tweened case, onComplete is attached only to the board's own move.
 */
using DG.Tweening;
using UnityEngine;

namespace PeakyKnives {
    public class BoardController : MonoBehaviour {
        private enum BoardPos {
            Normal,
            Open,
            Close
        }

        [SerializeField] private Transform knifeHolder;
        /// <summary>
        /// Uniform scale the knife holder takes while the board is closed; full scale is 1.
        /// </summary>
        [SerializeField] private float knifeHolderSmallScale;

        [SerializeField] private Transform demoKnifeHolder;
        [SerializeField] private float demoKnifeHolderSmallScale;

        [Header("Board Positions")] [SerializeField]
        private float normalPos;

        [SerializeField] private float closePos;
        [SerializeField] private float openPos;

        [Header("Transitions")] [SerializeField]
        private Ease transitionEasing;

        [SerializeField] private float transitionDuration;

        /// <summary>
        /// The demo holder's local y, captured in Awake, which Open and MoveToNormalPos return it
        /// to.
        /// </summary>
        private float demoKnifeInitialPosY;

        private void Awake() {
            demoKnifeInitialPosY = demoKnifeHolder.localPosition.y;

            // A zero-duration tween, so the holder settles at its captured height with no visible
            // motion.
            demoKnifeHolder.DOLocalMoveY(demoKnifeInitialPosY, 0f);
        }

        public void Open(bool animate, TweenCallback onComplete = null) {
            if (!animate) {
                transform.position = new Vector3(transform.position.x, openPos, transform.position.z);
                knifeHolder.localScale = Vector3.one;
                demoKnifeHolder.localScale = Vector3.one;
                demoKnifeHolder.DOLocalMoveY(demoKnifeInitialPosY, 0f);
                onComplete?.Invoke();
                return;
            }

            // Only this tween carries onComplete. Because the scale and holder tweens share the
            // same duration, all parts finish together when it fires.
            transform.DOMoveY(openPos, transitionDuration).SetEase(transitionEasing).OnComplete(onComplete);
            knifeHolder.DOScale(1f, transitionDuration).SetEase(transitionEasing);
            demoKnifeHolder.DOScale(1f, transitionDuration).SetEase(transitionEasing);
            demoKnifeHolder.DOLocalMoveY(demoKnifeInitialPosY, transitionDuration).SetEase(transitionEasing);
        }

        public void Close(bool animate, TweenCallback onComplete = null) {
            if (!animate) {
                // The snapped branch must end in the same state as the animated one, so both set
                // the same y, scales and holder height.
                transform.position = new Vector3(transform.position.x, closePos, transform.position.z);
                knifeHolder.localScale = Vector3.one * knifeHolderSmallScale;
                demoKnifeHolder.localScale = Vector3.one * demoKnifeHolderSmallScale;
                demoKnifeHolder.DOLocalMoveY(0f, 0f);
                onComplete?.Invoke();
                return;
            }

            transform.DOMoveY(closePos, transitionDuration).SetEase(transitionEasing).OnComplete(onComplete);
            knifeHolder.DOScale(knifeHolderSmallScale, transitionDuration).SetEase(transitionEasing);
            demoKnifeHolder.DOScale(demoKnifeHolderSmallScale, transitionDuration).SetEase(transitionEasing);
            demoKnifeHolder.DOLocalMoveY(0f, transitionDuration).SetEase(transitionEasing);
        }

        public void MoveToNormalPos(bool animate, TweenCallback onComplete = null) {
            if (!animate) {
                transform.position = new Vector3(transform.position.x, normalPos, transform.position.z);
                knifeHolder.localScale = Vector3.one;
                demoKnifeHolder.localScale = Vector3.one;
                demoKnifeHolder.DOLocalMoveY(demoKnifeInitialPosY, 0f);
                onComplete?.Invoke();
                return;
            }

            // Same end state as Open, except the board stops at normalPos.
            transform.DOMoveY(normalPos, transitionDuration).SetEase(transitionEasing).OnComplete(onComplete);
            knifeHolder.DOScale(1f, transitionDuration).SetEase(transitionEasing);
            demoKnifeHolder.DOScale(1f, transitionDuration).SetEase(transitionEasing);
            demoKnifeHolder.DOLocalMoveY(demoKnifeInitialPosY, transitionDuration).SetEase(transitionEasing);
        }
    }
}
