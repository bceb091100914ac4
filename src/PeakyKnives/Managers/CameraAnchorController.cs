/*
 * Pins tagged objects to points on the main camera's view edges. Awake stores half the view's
 * width and height, then anchors every CameraAnchoredObject already in the scene. The array
 * overload lets other code anchor objects created later. Each anchor places the object at the
 * camera's x and y plus a signed half-extent offset, with z set to zero. It can also multiply the
 * object's scale by this object's x scale.
 */
using DG.Tweening;
using UnityEngine;

namespace PeakyKnives.Managers
{
    [RequireComponent(typeof(BackgroundController))]
    public class CameraAnchorController : MonoBehaviour
    {
        private Camera cam;

        private Vector2 cameraSize;

        void Awake()
        {
            cam = Camera.main;

            // Half-extents: with orthographicSize 5 and aspect 0.5 this is (2.5, 5), so TopRight
            // lands at the camera position plus (2.5, 5).
            cameraSize = new Vector2(cam.orthographicSize * cam.aspect, cam.orthographicSize);

            var anchoredObjects = FindObjectsOfType<CameraAnchoredObject>();
            for (int i = 0; i < anchoredObjects.Length; i++) Anchor(anchoredObjects[i]);
        }

        public void Anchor(CameraAnchoredObject cameraAnchoredObject) {
            // Calculate offset relative to camera center
            Vector3 camOffset = Vector3.zero;
            switch (cameraAnchoredObject.anchorPoint)
            {
                case CameraAnchorPoint.Center:
                    camOffset = Vector3.zero;
                    break;
                case CameraAnchorPoint.Bottom:
                    camOffset = new Vector3(0, -cameraSize.y, 0);
                    break;
                case CameraAnchorPoint.BottomLeft:
                    camOffset = new Vector3(-cameraSize.x, -cameraSize.y, 0);
                    break;
                case CameraAnchorPoint.Left:
                    camOffset = new Vector3(-cameraSize.x, 0, 0);
                    break;
                case CameraAnchorPoint.TopLeft:
                    camOffset = new Vector3(-cameraSize.x, cameraSize.y, 0);
                    break;
                case CameraAnchorPoint.Top:
                    camOffset = new Vector3(0, cameraSize.y, 0);
                    break;
                case CameraAnchorPoint.TopRight:
                    camOffset = new Vector3(cameraSize.x, cameraSize.y, 0);
                    break;
                case CameraAnchorPoint.Right:
                    camOffset = new Vector3(cameraSize.x, 0, 0);
                    break;
                case CameraAnchorPoint.BottomRight:
                    camOffset = new Vector3(cameraSize.x, -cameraSize.y, 0);
                    break;
            }

            // Apply offset
            Vector3 camPos = new Vector3(cam.transform.position.x, cam.transform.position.y, 0);
            // Set once per call; nothing here updates the position when the camera moves.
            cameraAnchoredObject.transform.position = camPos + camOffset;

            // Apply scale offset
            float offsetScale = cameraAnchoredObject.scale ? transform.localScale.x : 1;
            // Multiplies rather than assigns, so anchoring the same object twice compounds its
            // scale.
            cameraAnchoredObject.transform.localScale = cameraAnchoredObject.transform.localScale * offsetScale;
        }

        public void Anchor(CameraAnchoredObject[] cameraAnchoredObjects) {
            for (int i = 0; i < cameraAnchoredObjects.Length; i++) {
                Anchor(cameraAnchoredObjects[i]);
            }
        }
    }
}
