using System.Collections;
using DG.Tweening;
using PeakyKnives.Managers;
using PeakyKnives.ScriptableObjects;
using UnityEngine;

namespace PeakyKnives {
    /// <summary>
    /// Swaps level backgrounds by animating a shader opening from the current texture to the next
    /// one, and keeps two decoration materials so the incoming set can be placed before it shows.
    /// </summary>
    public class BackgroundController : MonoBehaviour {
        // Assigns a different background for every n levels;
        [SerializeField] private int changeBackgroundOnEveryNthLevel = 2;
        
        /// <summary>
        /// Null until the first SetBackground call, so the first call always applies a background.
        /// </summary>
        public BackgroundConfig AppliedBackground { get; private set; }

        private CameraAnchorController cameraAnchorController;
        [SerializeField] private BackgroundConfig[] backgrounds;

        [Space]
        [SerializeField] private SpriteRenderer backgroundSpriteRend;
        [SerializeField] private Material backgroundMaterial;
        [Header("Decorations")]
        [SerializeField] private Material decorationMaterial1;
        [SerializeField] private Material decorationMaterial2;
        /// <summary>
        /// Two slots, always filled from decorationMaterial1 and decorationMaterial2 in
        /// InitMaterials; activeMaterialIndex picks the one shown.
        /// </summary>
        private Material[] decorationMaterials = new Material[2];

        [Header("Transition")]
        [SerializeField] private float transitionOpeningMaxSize;
        [SerializeField] private float backgroundTransitionDuration;
        [SerializeField] private AnimationCurve backgroundTransitionEase;

        // Logo
        [Header("Logo")]
        [SerializeField] private Transform peakyKnivesLogo;
        [SerializeField] private Vector3 logoMainPosition;
        [SerializeField] private Vector3 logoSecondaryPos;

        private readonly int openingMatProp = Shader.PropertyToID("_BackgroundOpening");
        private readonly int secondTextureMatProp = Shader.PropertyToID("_SecondTex");
        private readonly int invertedMatProp = Shader.PropertyToID("_Inverted");

        private Transform currentDecorations;
        private Transform nextDecorations;
        private Coroutine transition;

        /// <summary>
        /// Only ever 0 or 1, because InvertMaterials flips it with 1 - x.
        /// </summary>
        private int activeMaterialIndex;


        private void Awake() {
            // Subscribe for events
            NotificationManager.Subscribe(this, "OnGameStart");
            NotificationManager.Subscribe(this, "OnGameOver");

            // Find scene references
            cameraAnchorController = FindObjectOfType<CameraAnchorController>();

            // Initialize
            AdaptSize();
            // Runs after AdaptSize, so the scale is already set when decorations are anchored and
            // scaled from this transform.
            InitMaterials();
        }

        private void InitMaterials() {
            // Set background decoration
            backgroundSpriteRend.sharedMaterial = backgroundMaterial;

            // Within decoration, alternate between two identical materials but with an "Inverted" property, non inverted and inverted.
            // This way, we can already have the new materials with the new decorations applied and simply switch between computing color or background color.
            decorationMaterials[0] = decorationMaterial1;
            decorationMaterials[1] = decorationMaterial2;
            // The float written is the index itself, so the material in the active slot gets 0 and
            // the other gets 1.
            decorationMaterials[0].SetFloat(invertedMatProp, activeMaterialIndex);
            // By default, alternative material is set to be active, so inverst becomes 1
            decorationMaterials[1].SetFloat(invertedMatProp, 1 - activeMaterialIndex);
        }
        

        private void AdaptSize() {
            // Get vertical size
            float vSize = Camera.main.orthographicSize;

            var sprite = backgroundSpriteRend.sprite;
            // Scales the sprite so its half-height matches the camera's half-height. Example:
            // orthographicSize 5 and sprite extents.y 2.5 give a scale of 2.
            float scale = vSize / sprite.bounds.extents.y;
            transform.localScale = Vector3.one * scale;
        }

        private void InvertMaterials() {
            // Called only after a transition ends, so the decorations that were hidden become the
            // ones shown.
            activeMaterialIndex = 1 - activeMaterialIndex;
            decorationMaterials[0].SetFloat(invertedMatProp, activeMaterialIndex);
            decorationMaterials[1].SetFloat(invertedMatProp, 1 - activeMaterialIndex);
        }
        
        
        /// <summary>
        /// levelId is divided down to a background step and wraps through the backgrounds array. It
        /// returns early when the result matches the background already applied.
        /// </summary>
        public void SetBackground(int levelId, bool animate) {
            // First we need to select which background number to apply
            levelId = Mathf.FloorToInt((float) levelId / changeBackgroundOnEveryNthLevel);
            // This is levelId modulo backgrounds.Length written with floor. Example: levelId 7
            // with every-2 gives 3; with 3 backgrounds that gives index 0.
            int backgroundIndex = levelId - Mathf.FloorToInt((float) levelId / backgrounds.Length) * backgrounds.Length;

            // Comparison is by reference, so two levels that map to the same config cause no
            // transition.
            if (AppliedBackground == backgrounds[backgroundIndex]) return;
            
            AppliedBackground = backgrounds[backgroundIndex];
            // A new change replaces a transition still running, so that one never completes.
            if (transition != null) StopCoroutine(transition);

            // If instant change
            if (!animate) {
                // An instant change also destroys any pending next set, which covers a switch made
                // during an animated one.
                ClearDecorations();
                currentDecorations = InstantiateDecorations(AppliedBackground, false);
                backgroundSpriteRend.sprite = AppliedBackground.backgroundSprite;
                // With no second texture and an opening of 0, only the sprite shows.
                backgroundMaterial.SetTexture(secondTextureMatProp, null);
                Shader.SetGlobalFloat(openingMatProp, 0);
            }
            // Otherwise, animate transition
            else
            {
                // Make sure background is closed
                Shader.SetGlobalFloat(openingMatProp, 0);
                
                // Apply new background as A, B texture for transition
                var newTexture = AppliedBackground.backgroundSprite.texture;
                backgroundMaterial.SetTexture(secondTextureMatProp, newTexture);
                // Scales the second texture horizontally by the ratio of the old width to the new
                // one. Example: an old width of 1024 and a new width of 512 give a scale of 2.
                backgroundMaterial.SetTextureScale(secondTextureMatProp, new Vector2((float)backgroundSpriteRend.sprite.texture.width / newTexture.width, 1));
                
                // Created with the inactive material, so it stays hidden until InvertMaterials
                // runs. A pending set from a stopped transition is destroyed first.
                if (nextDecorations) Destroy(nextDecorations.gameObject);
                nextDecorations = InstantiateDecorations(AppliedBackground, true);
                
                // Animate transition
                transition = StartCoroutine(BackgroundTransition(() => {
                    // Apply new background as a single texture
                    backgroundSpriteRend.sprite = AppliedBackground.backgroundSprite;
                    backgroundMaterial.SetTexture(secondTextureMatProp, null);
                    Shader.SetGlobalFloat(openingMatProp, 0);
                    // The opening is reset to 0 before the swap, in the same frame the sprite
                    // changes, so the reveal does not show twice.
                    InvertMaterials();

                    // Destroy current decorations
                    if (currentDecorations) Destroy(currentDecorations.gameObject);
                    
                    // Make next decorations the current decorations.
                    currentDecorations = nextDecorations;
                    nextDecorations = null;
                }));
            }
        }

        private void OnGameStart() {
            // Each logo sprite is set to opaque first, so the fade always starts from full alpha
            // even if an earlier tween was cut off.
            SpriteRenderer[] renderers = peakyKnivesLogo.GetComponentsInChildren<SpriteRenderer>();
            for (int i = 0; i < renderers.Length; i++) {
                renderers[i].DOKill();
                renderers[i].color = Color.white;
                renderers[i].DOFade(0, 0.25f);
            }
        }

        private void OnGameOver() {
            // Waits one second before the logo returns after game over.
            DOVirtual.DelayedCall(1, () => {
                SpriteRenderer[] renderers = peakyKnivesLogo.GetComponentsInChildren<SpriteRenderer>();
                for (int i = 0; i < renderers.Length; i++) {
                    renderers[i].DOKill();
                    renderers[i].color = new Color(1,1,1,0);
                    renderers[i].DOFade(1, 0.25f);
                }
            });
        }

        public void MoveLogoToSecondaryPosition() {
            // DOKill(true) finishes any running move first, so the new tween starts from that
            // tween's end values.
            peakyKnivesLogo.DOKill(true);
            peakyKnivesLogo.DOScale(0.5f, 0.5f).SetEase(Ease.OutQuint);
            peakyKnivesLogo.DOLocalMove(logoSecondaryPos, 0.5f).SetEase(Ease.OutQuint);
        }

        public void MoveLogoToMainPosition() {
            peakyKnivesLogo.DOKill(true);
            peakyKnivesLogo.DOScale(1, 0.5f).SetEase(Ease.OutQuint);
            peakyKnivesLogo.DOLocalMove(logoMainPosition, 0.5f).SetEase(Ease.OutQuint);
        }

        private Transform InstantiateDecorations(BackgroundConfig background, bool invisible) {
            // Returns null when there are no decorations. Callers check with Unity's bool operator
            // before destroying.
            if (background == null || background.decorations == null) return null;

            Transform instance = Instantiate(background.decorations).transform;
            instance.SetParent(transform);

            // Apply correct material to get color-blending/color-computing depending on the parameter "invisible"
            // As discussed before, we alternate between two materials that are identical except from one property: invert the transparency
            var renderers = instance.GetComponentsInChildren<Renderer>();

            // Anchor objects to camera
            CameraAnchoredObject[] anchoredObjects = instance.GetComponentsInChildren<CameraAnchoredObject>();
            // Anchoring runs before the materials are set; anchoring changes only position and
            // scale.
            cameraAnchorController.Anchor(anchoredObjects);
            
            if (invisible) {
                for (int i = 0; i < renderers.Length; i++) renderers[i].sharedMaterial = decorationMaterials[1 - activeMaterialIndex];
                return instance;
            }
            
            for (int i = 0; i < renderers.Length; i++) renderers[i].sharedMaterial = decorationMaterials[activeMaterialIndex];
            return instance;
        }

        private void ClearDecorations() {
            if (currentDecorations) Destroy(currentDecorations.gameObject);
            if (nextDecorations) Destroy(nextDecorations.gameObject);
        }
        
        /// <summary>
        /// Sets the opening once per frame while the duration runs, then sets the maximum exactly,
        /// because the last eased sample can fall short of 1.
        /// </summary>
        private IEnumerator BackgroundTransition(TweenCallback onComplete) {
            float elapsedTime = 0f;
            while (elapsedTime < backgroundTransitionDuration) {
                // Calculate opening value
                float value = backgroundTransitionEase.Evaluate(elapsedTime / backgroundTransitionDuration);

                // Apply background opening
                Shader.SetGlobalFloat(openingMatProp, value * transitionOpeningMaxSize);
                
                // Count time
                elapsedTime += Time.deltaTime;
                yield return null;
            }
            Shader.SetGlobalFloat(openingMatProp, transitionOpeningMaxSize);

            // onComplete runs only if the coroutine finishes. Disabling this object stops it and
            // leaves the transition half done.
            onComplete.Invoke();
        }
    }
}
