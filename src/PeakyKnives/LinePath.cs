/*
 * A fixed segment between two points, tagged with a row number. Its draw order is six per row, so
 * row 2 gets 12. Distance is recomputed from the endpoints on every read.
 */
using UnityEngine;

namespace PeakyKnives
{
    public class LinePath
    {
        public readonly Vector3 startPoint;
        public readonly Vector3 endPoint;
        public readonly int rowNumber;
        public readonly int orderInLayer;

        public LinePath(Vector3 startPoint, Vector3 endPoint, int rowNumber) {
            this.startPoint = startPoint;
            this.endPoint = endPoint;
            this.rowNumber = rowNumber;
            orderInLayer = rowNumber * 6;
        }

        /// <summary>
        /// Centered path distance (As if there wasn't a hole on it)
        /// </summary>
        public float Distance 
        { 
            get { return Vector3.Distance(startPoint, endPoint); }
        }
    }
}
