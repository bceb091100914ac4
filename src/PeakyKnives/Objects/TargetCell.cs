/*
 * Grid slot with a fixed position and sorting order plus an occupied flag. With a nonzero delay,
 * SetOccupied schedules the change through DOVirtual.DelayedCall, so IsOccupied keeps its old
 * value until then.
 */
using DG.Tweening;
using UnityEngine;

namespace PeakyKnives.Objects
{
    public class TargetCell
    {
        public TargetCell(Vector3 pos, int orderInLayer)
        {
            position = pos;
            this.orderInLayer = orderInLayer;
        }

        public bool IsOccupied { get; private set; }

        public readonly Vector3 position;
        public readonly int orderInLayer;

        public void SetOccupied(bool occupiedState, float delay = 0f)
        {
            if (delay == 0f) IsOccupied = occupiedState;
            else
            {
                DOVirtual.DelayedCall(delay, () => IsOccupied = occupiedState);
            }
        }
    }
}
