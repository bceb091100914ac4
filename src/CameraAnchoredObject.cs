/*
 * Tags an object for CameraAnchorController to pin to a camera point.
 */
using UnityEngine;

public class CameraAnchoredObject : MonoBehaviour {
    [SerializeField] public CameraAnchorPoint anchorPoint;
    [SerializeField] public bool scale;
}
