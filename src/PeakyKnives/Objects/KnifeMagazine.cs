/*
 * Holds a queue of knives laid out in a line. AddKnife parents each knife to the magazine, scales
 * it and puts it in the next slot. GetKnife takes the front knife and tweens its scale.
 * UpdateMagazine then slides the rest forward one slot and renumbers their sorting orders.
 * ClearMagazine destroys whatever remains.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace PeakyKnives.Objects {
    [Serializable]
    public class KnifeMagazine {
        [SerializeField] private Transform knifeMagazineTransform;
        [SerializeField] [Range(-180f, 180f)] private float knifeMagazineAngle;
        [SerializeField] private float knifeMagazineMargin;
        [SerializeField] private float knifeScale;

        [SerializeField] private float transitionDuration;

        private Queue<Knife> knives = new Queue<Knife>();

        public int KnifeCount => knives.Count;

        private Vector3 OrientationVector =>
            new Vector3(Mathf.Sin(knifeMagazineAngle * Mathf.Deg2Rad), Mathf.Cos(knifeMagazineAngle * Mathf.Deg2Rad),
                0f);

        /// <summary>
        /// Slots run opposite the angle's direction, spaced index times margin apart. At angle 0
        /// and margin 0.5, index 2 sits at (0, -1, 0).
        /// </summary>
        public Vector3 GetSlotPositionOfIndex(int index) => OrientationVector * index * -knifeMagazineMargin;

        public void AddKnife(Knife knife) {
            knives.Enqueue(knife);
            // The front knife gets short.MaxValue, the highest sorting order, and each later one is
            // one lower, so the next knife to throw draws on top.
            knife.SetOrderInLayer(short.MaxValue - knives.Count + 1);

            knife.transform.SetParent(knifeMagazineTransform);
            knife.transform.localScale = Vector3.one * knifeScale;
            knife.transform.localPosition = GetSlotPositionOfIndex(knives.Count - 1);
        }

        public Knife GetKnife(float scale) {
            // An empty magazine yields null.
            if (knives.Count <= 0) return null;
            var knife = knives.Dequeue();

            knife.transform.DOScale(scale, transitionDuration);

            return knife;
        }

        public void UpdateMagazine() {
            // ToArray keeps dequeue order, so index 0 is the next knife to throw and takes the
            // front slot and the highest order.
            var tempKnives = knives.ToArray();
            for (var i = 0; i < tempKnives.Length; i++) {
                tempKnives[i].transform.DOLocalMove(GetSlotPositionOfIndex(i), transitionDuration);
                tempKnives[i].SetOrderInLayer(short.MaxValue - i);
            }
        }

        public void ClearMagazine() {
            while (knives.Count > 0)
                UnityEngine.Object.Destroy(knives.Dequeue().gameObject);
        }
    }
}
