/*
 * Abstract base for targets, holding type, color, timer flag and destroyed prefab; subclasses
 * supply sorting order, setup, timer, delayed disappearance and reactions to part hits.
 */
using UnityEngine;

namespace PeakyKnives.Objects
{
    public abstract class Target : MonoBehaviour
    {
        public TargetType targetType;
        public Color color;
        public bool isTimerSet = false;
        public GameObject destroyedPrefab;

        public abstract int SortingOrder { get; }

        protected abstract void Init();

        protected abstract void InitAppearance();

        public abstract void SetTimer(float time);

        public abstract void Disappear(float delay);

        public abstract void PartHit(TargetPart.PartType part);
    }
}
