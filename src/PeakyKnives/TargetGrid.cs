/*
 * Builds a staggered grid of spawn cells in Awake, plus two off-screen cells per row, and hands
 * them out. GetSimpleTargetPosition reserves one random free cell. GetMovingTargetPath reserves a
 * whole empty row and returns a path between its off-screen ends. Targets release their cells or
 * rows when they disappear, and the game-over and level-up handlers free every cell.
 */
using System.Collections.Generic;
using PeakyKnives.Objects;
using PeakyKnives.Managers;
using UnityEngine;
using Random = UnityEngine.Random;

namespace PeakyKnives {
    public class TargetGrid : MonoBehaviour {
        [SerializeField] private bool visualize;

        [SerializeField] private float cellSize;
        [SerializeField] private float rowMargin;
        [SerializeField] [Range(1, 10)] private int gridWidth;
        [SerializeField] [Range(1, 10)] private int gridHeight;

        private TargetCell[,] spawnPoses;
        private TargetCell[,] offScreenSpawnPoses;

        private void Awake() {
            CalculatePoses();
            NotificationManager.Subscribe(this, "OnGameOver");
            NotificationManager.Subscribe(this, "OnLevelUp");
        }

        private void CalculatePoses() {
            spawnPoses = new TargetCell[gridHeight, gridWidth];
            offScreenSpawnPoses = new TargetCell[gridHeight, 2];

            // The origin sits width plus 0.5 cells to the left, and half the grid height plus one
            // margin up, so the rows end up centred vertically on the transform.
            var startPos = transform.position +
                           new Vector3(-(gridWidth + .5f) * cellSize, (gridHeight - 1) * rowMargin / 2 + rowMargin, 0f);
            for (var i = 0; i < gridHeight; i++) {
                // Even rows shift one cell right and odd rows two, with cells two cells apart. For
                // width 3 and cell size 1, even rows land at x -2.5, -0.5, 1.5 and odd rows at
                // -1.5, 0.5, 2.5 around the transform.
                var rowOffset = cellSize * (i % 2 + 1);
                var rowCurrentPos = rowMargin + i * rowMargin;
                for (var j = 0; j < gridWidth; j++) {
                    // Sorting order rises by 6 per row going down, so lower rows draw over upper
                    // ones.
                    spawnPoses[i, j] = new TargetCell(
                        startPos + new Vector3(rowOffset + cellSize * 2 * j, -rowCurrentPos, 0f), i * 6);
                }

                for (var j = 0; j < 2; j++) {
                    var m = j == 0 ? -1 : 1;
                    // Half the camera's view width plus one cell, measured from world x 0, places
                    // these points just past the screen edges; j 0 is the left side.
                    var posOfCam = Camera.main.orthographicSize * Camera.main.aspect + cellSize;
                    var pos = posOfCam * m;
                    offScreenSpawnPoses[i, j] = new TargetCell(new Vector3(pos, startPos.y - rowCurrentPos, 0f),
                        (gridHeight - i - 1) * 6);
                }
            }
        }

        public TargetCell GetSimpleTargetPosition() {
            var freeTargetPositions = new List<TargetCell>();
            for (var i = 0; i < gridHeight; i++) {
                for (var j = 0; j < gridWidth; j++) {
                    if (!spawnPoses[i, j].IsOccupied)
                        freeTargetPositions.Add(spawnPoses[i, j]);
                }
            }

            if (freeTargetPositions.Count == 0) return null;

            var randPos = Random.Range(0, freeTargetPositions.Count);
            freeTargetPositions[randPos].SetOccupied(true, 0);

            return freeTargetPositions[randPos];
        }

        public LinePath GetMovingTargetPath() {
            var freeRows = new List<int>();
            for (var i = 0; i < gridHeight; i++) {
                var isRowOccupied = false;
                for (var j = 0; j < gridWidth; j++) {
                    // Any occupied cell rules the row out, so moving targets only use rows without
                    // a simple target.
                    if (spawnPoses[i, j].IsOccupied) {
                        isRowOccupied = true;
                        break;
                    }
                }

                if (isRowOccupied) continue;
                freeRows.Add(i);
            }

            if (freeRows.Count == 0) return null;

            var randRow = freeRows[Random.Range(0, freeRows.Count)];
            var randStartSide = Random.Range(0, 2);

            // Marks every cell in the row, so no simple target or second moving target can use it
            // until it is freed.
            SetRowOccupied(randRow);

            var path = new LinePath(offScreenSpawnPoses[randRow, randStartSide].position,
                offScreenSpawnPoses[randRow, 1 - randStartSide].position, randRow);

            return path;
        }

        public void SetRowOccupied(int row, bool state = true) {
            for (var j = 0; j < gridWidth; j++) {
                spawnPoses[row, j].SetOccupied(state, 0f);
            }
        }

        private void OnGameOver() => FreeAllCells();

        private void OnLevelUp() => FreeAllCells();

        private void FreeAllCells() {
            for (var i = 0; i < gridHeight; i++) {
                SetRowOccupied(i, false);
            }
        }
        
        private void OnDrawGizmos() {
            if (!visualize) return;
            // Outside play mode Awake has not run, so the positions are rebuilt for the gizmos.
            if (!Application.isPlaying) CalculatePoses();
            for (var i = 0; i < gridHeight; i++) {
                Gizmos.color = new Color(i / (float) gridHeight, i / (float) gridHeight / 2, 1f);
                for (var j = 0; j < gridWidth; j++) {
                    Gizmos.color = spawnPoses[i, j].IsOccupied ? Color.red : Color.green;
                    Gizmos.DrawWireSphere(spawnPoses[i, j].position, cellSize);
                }

                for (var j = 0; j < 2; j++) {
                    Gizmos.DrawWireSphere(offScreenSpawnPoses[i, j].position, cellSize);
                }
            }
        }
    }
}
