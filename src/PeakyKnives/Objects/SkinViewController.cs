/*
 * Lays out the knives under the skin view as a rows-by-columns grid and lifts the chosen knife
 * onto a holder, leaving a silhouette copy in its slot. Selection arrives through the OnSkinSelect
 * notification, first fired from Start with the index saved in PlayerPrefs, and goes through
 * SelectSkin, which sends the previous knife back to its slot before lifting the new one. Game
 * start hides the selected knife and game over shows it again.
 */
using DG.Tweening;
using PeakyKnives.Managers;
using UnityEngine;

namespace PeakyKnives.Objects
{
    public class SkinViewController : MonoBehaviour
    {
        [SerializeField] private Transform silhouetteParentTransform;
        [SerializeField] private Material knifeSilhouetteMaterial;
        [SerializeField] private Transform skinViewTransform;
        [SerializeField] private Transform selectedSkinHolder;
        [SerializeField] private Color lockedSkinColor;
        /// <summary>
        /// Size of the grid area, split evenly into columns and rows and outlined by the editor
        /// gizmo.
        /// </summary>
        [SerializeField] private float width;
        [SerializeField] private float height;
        [SerializeField] private int rows;
        [SerializeField] private int columns;
        [SerializeField] private float knifeScale;
        [SerializeField] private float selectedKnifeScale;
        [SerializeField] private float knifeTransitionDuration;

        /// <summary>
        /// State of the lifted knife, saved so it can be returned to its exact slot when another
        /// skin is chosen.
        /// </summary>
        private Transform selectedSkinTransform;
        private Renderer selectedSkinSilhouette;
        private Vector3 selectedSkinOriginalLocalPosition;
        private float selectedSkinOriginalRotationZ;
        private float selectedKnifeOriginalScale;
        private Transform[] knifeTransforms;
        /// <summary>
        /// -1 means nothing is selected yet, so the first selection is never skipped as a repeat.
        /// </summary>
        private int selectedSkinIndex = -1;
        /// <summary>
        /// Set from the start of SelectSkin until the new knife's rotation tween completes; further
        /// selections are ignored meanwhile.
        /// </summary>
        private bool isInTransition;

        public bool IsSkinViewOpen { get; set; }

        private void Awake()
        {
            NotificationManager.Subscribe(this, "OnGameStart");
            NotificationManager.Subscribe(this, "OnSkinSelect");
            NotificationManager.Subscribe(this, "OnGameOver");

            // The grid must exist before Start fires the first selection, because SelectSkin
            // indexes knifeTransforms.
            InitSkinGrid();
        }

        private void Start()
        {
            // Restores the saved skin, defaulting to index 0.
            NotificationManager.FireEvent("OnSkinSelect", PlayerPrefs.GetInt("SelectedSkin", 0));
        }

        private void OnGameStart()
        {
            selectedSkinTransform.gameObject.SetActive(false);
        }

        private void OnGameOver()
        {
            selectedSkinTransform.gameObject.SetActive(true);
        }

        private void OnSkinSelect(int skinIndex)
        {
            SelectSkin(skinIndex, IsSkinViewOpen);
        }

        private void SelectSkin(int skinIndex, bool animate)
        {
            // A repeat or mid-transition choice is dropped without being saved.
            if (skinIndex == selectedSkinIndex || isInTransition) return;

            PlayerPrefs.SetInt("SelectedSkin", skinIndex);

            isInTransition = true;

            // Completing running tweens puts the current knife at its final pose before it moves
            // again.
            selectedSkinTransform.DOKill(true);
            var translationDuration = animate ? knifeTransitionDuration : 0f;

            // Null on the first selection, so there is no previous knife to return.
            if (selectedSkinTransform)
            {
                // Copied into locals because the fields are overwritten below while these tweens
                // and the callback still run.
                var previousSkinTransform = selectedSkinTransform;
                var previousKnifeOriginalLocalPos = selectedSkinOriginalLocalPosition;
                var previousKnifeScale = selectedKnifeOriginalScale;
                var previousKnifeRotZ = selectedSkinOriginalRotationZ;
                var previousKnifeSilhouette = selectedSkinSilhouette.gameObject;

                selectedSkinTransform.SetParent(skinViewTransform);
                selectedSkinTransform.SetSiblingIndex(selectedSkinIndex);

                previousSkinTransform.DOLocalMove(previousKnifeOriginalLocalPos, translationDuration)
                    .SetEase(Ease.OutQuint)
                    .OnComplete(() => Destroy(previousKnifeSilhouette));

                previousSkinTransform.DOLocalRotate(new Vector3(0, 0, previousKnifeRotZ), translationDuration);
                previousSkinTransform.DOScale(previousKnifeScale * knifeScale, translationDuration);

                var previousKnifeSprite = previousSkinTransform.GetComponentInChildren<SpriteRenderer>();
                // Undoes the raise given when this knife was selected.
                previousKnifeSprite.sortingOrder--;
            }

            selectedSkinIndex = skinIndex;
            selectedSkinTransform = knifeTransforms[skinIndex];

            // The clone sits at the knife's world pose under silhouetteParentTransform, holding
            // the grid slot while the real knife moves away.
            var knifeOutlineGameobj = Instantiate(selectedSkinTransform.gameObject, selectedSkinTransform.position, selectedSkinTransform.rotation, silhouetteParentTransform);

            selectedSkinSilhouette = knifeOutlineGameobj.GetComponentInChildren<Renderer>();
            selectedSkinSilhouette.sortingOrder--;
            selectedSkinSilhouette.sharedMaterial = knifeSilhouetteMaterial;

            var knifeSprite = selectedSkinTransform.GetComponentInChildren<SpriteRenderer>();
            // Draws the lifted knife above its silhouette.
            knifeSprite.sortingOrder++;

            selectedSkinOriginalLocalPosition = selectedSkinTransform.localPosition;
            selectedSkinOriginalRotationZ = selectedSkinTransform.eulerAngles.z;
            // Dividing by knifeScale undoes the grid scaling: grid scale 1 with knifeScale 2 gives
            // 0.5, and with selectedKnifeScale 3 the lifted knife ends at 1.5.
            selectedKnifeOriginalScale = selectedSkinTransform.localScale.x / knifeScale;

            // Reparenting first makes the zero local position and rotation below mean the holder's
            // center and orientation.
            selectedSkinTransform.SetParent(selectedSkinHolder);

            selectedSkinTransform.DOLocalMove(Vector3.zero, translationDuration);
            selectedSkinTransform.DOScale(selectedKnifeScale * selectedKnifeOriginalScale, translationDuration);
            selectedSkinTransform.DOLocalRotate(Vector3.zero, translationDuration).OnComplete(() => isInTransition = false);
        }

        private void InitSkinGrid()
        {
            // This order sets each knife's skin index, used by selection and by SetSkinLocked.
            var knifesOnGrid = skinViewTransform.GetComponentsInChildren<Knife>();
            knifeTransforms = new Transform[knifesOnGrid.Length];

            for (int i = 0; i < knifesOnGrid.Length; i++)
            {
                knifeTransforms[i] = knifesOnGrid[i].transform;
                // Only the Knife component is destroyed; the GameObject stays as a grid entry.
                Destroy(knifesOnGrid[i]);

                // Scale becomes uniform from x: x 0.5 with knifeScale 2 gives (1,1,1).
                knifeTransforms[i].localScale = Vector3.one * knifeScale * knifeTransforms[i].localScale.x;
            }

            float widthStep = width / columns;
            float heightStep = height / rows;

            // Center of the top-left cell: width 4 with 4 columns gives step 1, so cells sit at x
            // -1.5, -0.5, 0.5, 1.5.
            Vector3 startPosition = new Vector3(-width / 2f + widthStep / 2f, height / 2f - heightStep / 2f, 0f);

            for (int j = 0; j < rows; j++)
            {
                for (int k = 0; k < columns; k++)
                {
                    // Row-major, so rows*columns knives are needed; extra knives keep their
                    // authored position.
                    var knifeCell = knifeTransforms[j * columns + k];
                    // Added, not assigned, so each knife's authored local position is an offset
                    // inside its cell.
                    knifeCell.localPosition += startPosition + new Vector3(widthStep * k, -j * heightStep, 0);
                }
            }
        }

        public void SetSkinLocked(int skinId, bool locked)
        {
            if (locked)
            {
                // Includes inactive children; unlocking resets the tint to white.
                knifeTransforms[skinId].GetComponentInChildren<SpriteRenderer>(true).color = lockedSkinColor;
            }
            else
            {
                knifeTransforms[skinId].GetComponentInChildren<SpriteRenderer>(true).color = Color.white;
            }
        }

        private void OnDrawGizmosSelected()
        {
            // Corners are centered on skinViewTransform's world position.
            var bottomLeft = new Vector3(-width / 2f, -height / 2f, 0f) + skinViewTransform.position;
            var topLeft = new Vector3(-width / 2f, height / 2f, 0f) + skinViewTransform.position;
            var topRight = new Vector3(width / 2f, height / 2f, 0f) + skinViewTransform.position;
            var bottomRight = new Vector3(width / 2f, -height / 2f, 0f) + skinViewTransform.position;

            Gizmos.color = Color.red;

            Gizmos.DrawLine(bottomLeft, topLeft);
            Gizmos.DrawLine(topLeft, topRight);
            Gizmos.DrawLine(topRight, bottomRight);
            Gizmos.DrawLine(bottomRight, bottomLeft);
        }
    }
}
