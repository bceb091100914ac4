/*
 * Controls a thrown knife's looks and landing. OnThrow removes its shadow. OnThrowComplete casts
 * from the hit point against the target layer and applies the stuck-in mask. It then either
 * reports a hit to the TargetPart found, or reports a miss and lays the knife flat on the
 * background. The trail advances every frame, and FadeOut destroys the knife after fading.
 */
using DG.Tweening;
using PeakyKnives.Managers;
using UnityEngine;

namespace PeakyKnives.Objects {
    public class Knife : MonoBehaviour {
        [SerializeField] private Transform hitPoint;
        [SerializeField] private WeaponTrail trail;
        [SerializeField] private LayerMask targetLayer;
        [SerializeField] private bool flipMask;

        [SerializeField] [Range(0f, 1f)] private float hitKnifeMaskThreshold;

        private SpriteRenderer spriteRend;

        /// <summary>
        /// Shader property IDs used to write the knife's material values through a property block.
        /// </summary>
        private int shadowIntensityMatProp = Shader.PropertyToID("_ShadowIntensity");
        private int maskThresholdMatProp = Shader.PropertyToID("_MaskThreshold");
        private int flipMaskMatProp = Shader.PropertyToID("_FlipMask");

        private MaterialPropertyBlock propertyBlock;
        private RaycastHit2D hit;

        private void Awake() {
            spriteRend = GetComponentInChildren<SpriteRenderer>();
            propertyBlock = new MaterialPropertyBlock();
        }

        private void Update() {
            trail.UpdateTrail(Time.time, Time.deltaTime);
            trail.Iterate(Time.time);
        }

        public void OnThrowComplete() {
            hit = Physics2D.Raycast(hitPoint.position, Vector3.forward, 1f, targetLayer);

            Hit();

            // OnKnifeHit carries false for a target hit and true for a miss; a miss also fires
            // OnGroundHit.
            if (hit.collider != null && hit.collider.tag == "Target") {
                NotificationManager.FireEvent("OnKnifeHit", false);
                hit.collider.GetComponent<TargetPart>().Hit();
                return;
            }

            NotificationManager.FireEvent("OnKnifeHit", true);
            NotificationManager.FireEvent("OnGroundHit", transform);

            OnGroundHit();
        }

        public void OnThrow() {
            // Reading the block first keeps values set earlier, such as the mask, when only one
            // property changes.
            spriteRend.GetPropertyBlock(propertyBlock);
            propertyBlock.SetFloat(shadowIntensityMatProp, 0);
            spriteRend.SetPropertyBlock(propertyBlock);
        }

        private void Hit() {
            spriteRend.GetPropertyBlock(propertyBlock);
            propertyBlock.SetFloat(maskThresholdMatProp, hitKnifeMaskThreshold);
            propertyBlock.SetFloat(flipMaskMatProp, flipMask ? 1 : 0);
            spriteRend.SetPropertyBlock(propertyBlock);
        }

        private void OnGroundHit() {
            // Passing true completes any tweens still running on the transform before killing
            // them, so the knife settles at their end values.
            transform.DOKill(true);
            transform.rotation = Quaternion.identity;

            spriteRend.sortingLayerID = SortingLayer.NameToID("Background");
            spriteRend.sortingOrder = 1;
        }

        public void FadeOut(float fadeDur, float delay) {
            spriteRend.DOFade(0, fadeDur).SetDelay(delay).OnComplete(() => Destroy(gameObject));
        }

        public void SetOrderInLayer(int order) => spriteRend.sortingOrder = order;
    }
}
