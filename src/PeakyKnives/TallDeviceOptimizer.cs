/*
 * Adapts the camera and UI for narrow screens once, in Awake. When the camera aspect is 0.5 or
 * less, it sets the static IsTall flag and resizes the top gameplay panel. It also applies the
 * target orthographic size and camera offset, and moves and rescales the cross-promo and no-ads
 * objects. Wider screens keep the scene's values.
 */
using PeakyKnives.Managers;
using UnityEngine;

namespace PeakyKnives {
    public class TallDeviceOptimizer : MonoBehaviour {
        // UI-CAM
        [SerializeField] private Camera cam;
        [SerializeField] private float targetCameraSize;
        [SerializeField] private Vector3 cameraPositionOffset;
        [SerializeField] private RectTransform gameplayTopPanelRect;
        [SerializeField] private float gameplayTopPanelHeight;

        // PROMOCROSS
        [SerializeField] private RectTransform crossPromoObject;
        [SerializeField] private float crossPromoObjectPosY;
        [SerializeField] private float crossPromoObjectScale;

        // NOADS
        [SerializeField] private RectTransform noAdsObject;
        [SerializeField] private float noAdsScale;
        [SerializeField] private float noAdsPosX;
        public static bool IsTall { get; private set; }

        private void Awake() {
            // Aspect is width over height. A 1080x2340 screen gives about 0.46 and counts as tall;
            // 1080x1920 gives 0.5625 and does not.
            if (cam.aspect > 0.5f) return;

            IsTall = true;

            gameplayTopPanelRect.sizeDelta = new Vector2(gameplayTopPanelRect.sizeDelta.x, gameplayTopPanelHeight);

            // UI-CAM
            cam.orthographicSize = targetCameraSize;

            cam.transform.position += cameraPositionOffset; // relocate camera

            // PROMOCROSS
            crossPromoObject.anchoredPosition =
                new Vector2(crossPromoObject.anchoredPosition.x, crossPromoObjectPosY);
            crossPromoObject.localScale = Vector3.one * crossPromoObjectScale;

            // NOADS
            noAdsObject.localScale = Vector3.one * noAdsScale;
            noAdsObject.anchoredPosition = new Vector2(noAdsPosX, noAdsObject.anchoredPosition.y);
        }
    }
}
