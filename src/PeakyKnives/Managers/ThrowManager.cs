/*
 * Manages the knife in the player's hand and a KnifeMagazine of spare knives, driven by game
 * events it subscribes to through NotificationManager. On game start, or when a second chance is
 * accepted, it builds a fresh hand knife and fills the magazine with gameManager.KnifeCount more.
 * Throw tweens the hand knife to a target point. OnKnifeHit then either draws the next knife from
 * the magazine or, when it is empty, fires the out-of-knives and second-chance checks. Level up
 * and game over clear everything and reset areKnivesReady so the next start rebuilds, while
 * canThrow gates Throw across all of these events.
 */
using UnityEngine;
using DG.Tweening;
using PeakyKnives.Objects;

namespace PeakyKnives.Managers
{
    public class ThrowManager : MonoBehaviour
    {
        //constants
        private const float FADE_OUT_DURATION = 0.2f;
        private const float FADE_OUT_DELAY = 0.1f;
        private const float GROUND_KNIFE_FADE_DURATION = 0.5f;
        private const float GROUND_KNIFE_FADE_DELAY = 0.25f;
        //cached references
        private AudioManager soundManager;
        private GameManager gameManager;
        private LevelManager levelManager;
        private BackgroundController backgroundController;
        //variables
        [SerializeField] private KnifeMagazine knifeMagazine = null;
        [SerializeField] private GameObject[] knifePrefabs = null;
        [Header("Knife Throw")]
        [SerializeField] private GameObject knifePrefab = null;
        [SerializeField] private GameObject knifeGroundImpactPrefab = null;
        [SerializeField] private float throwDuration = 0;
        [SerializeField] private AnimationCurve knifeThrowPositionCurve = null;
        [SerializeField] private AnimationCurve knifeThrowRotationCurve = null;
        /// <summary>
        /// Set by PrepareKnives and cleared by OnLevelUp and OnGameOver, so OnGameStart rebuilds
        /// knives only after a previous round tore them down.
        /// </summary>
        private bool areKnivesReady = false;
        private bool canThrow = false;
        private Knife currentKnife;

        private void Awake()
        {
            NotificationManager.Subscribe(this, "OnGameStart");
            NotificationManager.Subscribe(this, "OnKnifeHit");
            NotificationManager.Subscribe(this, "OnGroundHit");
            NotificationManager.Subscribe(this, "OnLevelUp");
            NotificationManager.Subscribe(this, "OnGameOver");
            NotificationManager.Subscribe(this, "OnSkinSelect");
            NotificationManager.Subscribe(this, "OnSecondChance");
            NotificationManager.Subscribe(this, "OnSecondChanceAccept");

            soundManager = FindObjectOfType<AudioManager>();
            gameManager = FindObjectOfType<GameManager>();
            levelManager = FindObjectOfType<LevelManager>();
            backgroundController = FindObjectOfType<BackgroundController>();
        }

        /// <summary>
        /// Destroys any leftover hand knife, empties the magazine, creates the hand knife directly
        /// rather than from the magazine, then stores KnifeCount more; a KnifeCount of 3 leaves one
        /// knife in hand and three stored.
        /// </summary>
        private void PrepareKnives()
        {
            if (currentKnife)
            {
                Destroy(currentKnife.gameObject);
            }
            knifeMagazine.ClearMagazine();
            GetNewKnife(false);
            StorePendingKnives();
            areKnivesReady = true;
        }

        private void OnGameStart()
        {
            if (!areKnivesReady)
            {
                PrepareKnives();
            }
            SetThrowingEnabled(true);
        }

        private void OnSecondChance()
        {
            SetThrowingEnabled(false);
        }

        /// <summary>
        /// Rebuilds regardless of areKnivesReady, then re-enables the throwing that OnSecondChance
        /// switched off.
        /// </summary>
        private void OnSecondChanceAccept()
        {
            if (currentKnife)
            {
                Destroy(currentKnife.gameObject);
            }
            PrepareKnives();
            SetThrowingEnabled(true);
        }

        private void StorePendingKnives()
        {
            for (int i = 0; i < gameManager.KnifeCount; i++)
            {
                knifeMagazine.AddKnife(CreateKnifeInstance());
            }
        }

        private void SetThrowingEnabled(bool value)
        {
            canThrow = value;
        }

        /// <summary>
        /// When taking from the magazine, the current prefab's x scale is passed to GetKnife before
        /// the magazine is refreshed. In both branches the knife is parented to this manager and
        /// tweened to its local origin over 0.15 s, which is the point Throw starts from.
        /// </summary>
        private void GetNewKnife(bool fromMagazine)
        {
            if (fromMagazine)
            {
                currentKnife = knifeMagazine.GetKnife(knifePrefab.transform.localScale.x);
                knifeMagazine.UpdateMagazine();
            }
            else
            {
                currentKnife = CreateKnifeInstance();
            }
            currentKnife.transform.SetParent(transform);
            currentKnife.transform.DOLocalMove(Vector3.zero, 0.15f);
        }

        /// <summary>
        /// Uses knifePrefab as it is at call time, so SelectKnife only affects knives created
        /// afterwards.
        /// </summary>
        private Knife CreateKnifeInstance()
        {
            //returns knife prefab reference
            return Instantiate(knifePrefab, transform.position, Quaternion.identity, transform).GetComponent<Knife>();
        }

        /// <summary>
        /// The impact is spawned at the given transform's position without a parent, tinted through
        /// its particle system and moved to the "Background" sorting layer. Its child sprite fades
        /// after 0.25 s over 0.5 s, and the whole object is then destroyed, so the returned
        /// transform lives for about 0.75 s.
        /// </summary>
        private Transform CreateKnifeImpactPrefab(Transform parentTransform, Color color)
        {
            Transform impactTransform = Instantiate(knifeGroundImpactPrefab, parentTransform.position, Quaternion.identity).transform;
            //set color
            var psMain = impactTransform.GetComponentInChildren<ParticleSystem>().main;
            psMain.startColor = new ParticleSystem.MinMaxGradient(color);
            //reset rotation
            impactTransform.rotation = Quaternion.identity;
            //set layer on background
            impactTransform.GetComponent<Renderer>().sortingLayerID = SortingLayer.NameToID("Background");
            //fade subsurface
            impactTransform.GetComponentInChildren<SpriteRenderer>().DOFade(0, GROUND_KNIFE_FADE_DURATION).SetDelay(GROUND_KNIFE_FADE_DELAY).OnComplete
                (
                    () =>
                    {
                        Destroy(impactTransform.gameObject);
                    }
                );
            return impactTransform;
        }

        public void Throw(Vector3 targetPos)
        {
            // Throw is public, so calls arriving before a game start, during a second-chance
            // prompt, or after level up or game over are ignored here.
            if (!canThrow) return;
            //detach from parent
            currentKnife.transform.SetParent(null);
            //move knife to target
            Vector2 dir = (targetPos - currentKnife.transform.position).normalized;
            // Vector2.Angle is unsigned (0 to 180), so the sign comes from which side the target
            // lies on. A target straight up gives 0, and a target 45° up and to the left of the
            // knife gives +45. The value is added to the current local rotation through
            // LocalAxisAdd.
            float rotZ = Mathf.Sign(currentKnife.transform.position.x - targetPos.x) * Vector2.Angle(dir, transform.up);
            currentKnife.transform.DOScale(0.6f, throwDuration);
            // The knife's own OnThrow and OnThrowComplete run at the start and end of the move,
            // while the knife shrinks to 0.6 scale over the same duration.
            currentKnife.transform.DOMove(targetPos, throwDuration).SetEase(knifeThrowPositionCurve).OnStart(currentKnife.OnThrow).OnComplete(currentKnife.OnThrowComplete);
            currentKnife.transform.DOLocalRotate(new Vector3(0, 0, rotZ), throwDuration, RotateMode.LocalAxisAdd).SetEase(knifeThrowRotationCurve);
            // The fade starts 0.1 s after the move ends (delay throwDuration + 0.1) and lasts 0.2
            // s.
            currentKnife.FadeOut(FADE_OUT_DURATION, throwDuration + FADE_OUT_DELAY);
            //play sound
            soundManager.PlayKnifeThrowSound();
        }

        /// <summary>
        /// A hit, or any throw during the tutorial, puts a new knife into the magazine before one
        /// is drawn, so only misses outside the tutorial use up stock. With 2 stored, a miss leaves
        /// 1 after the draw, while a hit leaves 2.
        /// </summary>
        private void OnKnifeHit(bool missed)
        {
            if (!missed || TutorialManager.isInTutorial)
            {
                knifeMagazine.AddKnife(CreateKnifeInstance());
            }
            if (knifeMagazine.KnifeCount > 0)
            {
                GetNewKnife(true);
            }
            else
            {
                NotificationManager.FireEvent("OnNoKnivesLeft", null);
                NotificationManager.FireEvent("OnSecondChanceCheck", null);
            }
        }

        /// <summary>
        /// The parameter hides Component.transform, so the impact appears at the hit object's
        /// position, not at this manager's.
        /// </summary>
        private void OnGroundHit(Transform transform)
        {
            CreateKnifeImpactPrefab(transform, backgroundController.AppliedBackground.subsurfaceColor);
        }
        /// <summary>
        /// Same teardown as OnLevelUp; clearing areKnivesReady makes the next OnGameStart call
        /// PrepareKnives.
        /// </summary>
        private void OnGameOver()
        {
            SetThrowingEnabled(false);
            areKnivesReady = false;
            knifeMagazine.ClearMagazine();
            if (currentKnife)
            {
                Destroy(currentKnife.gameObject);
            }
        }

        private void OnLevelUp()
        {
            SetThrowingEnabled(false);
            knifeMagazine.ClearMagazine();
            areKnivesReady = false;
            if (currentKnife)
            {
                Destroy(currentKnife.gameObject);
            }
        }

        private void OnSkinSelect(int skinIndex)
        {
            SelectKnife(skinIndex);
        }

        /// <summary>
        /// Only changes the prefab for later instantiations; knives already in hand or in the
        /// magazine keep their look.
        /// </summary>
        public void SelectKnife(int index)
        {
            knifePrefab = knifePrefabs[index];
        }
    }
}
