/*
 * Collider-bearing piece of a target; Hit forwards its part type, center or side, to the owning
 * target.
 */
using UnityEngine;

namespace PeakyKnives.Objects
{
    [RequireComponent(typeof(Collider2D))]
    public class TargetPart : MonoBehaviour
    {
        public enum PartType
        {
            Center,
            Side
        }

        public Target target;
        public PartType part;

        public void Hit()
        {
            target.PartHit(part);
        }
    }
}
