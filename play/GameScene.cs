/*
 * Builds the game's whole scene in code and keeps handles a caller needs: buttons by name,
 * canvases, panels, the camera and key transforms. Create runs Make, which lays out the camera,
 * background, board and one object per manager, then fills their serialized fields through
 * Build.Set, often after the objects those fields point at exist. Knives, targets, pops and
 * decorations are built once and passed through Build.Prefab before anything refers to them.
 * MakeBackground fills the backgrounds field that MakeCommonAssets reads later, so it must run
 * first. MakeUi runs near the end because its buttons need the managers for their listeners.
 */
using System.Collections.Generic;
using DG.Tweening;
using FantomLib;
using PeakyKnives;
using PeakyKnives.Managers;
using PeakyKnives.Objects;
using PeakyKnives.ScriptableObjects;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using static Play.Build;

namespace Play
{
    /// <summary>
    /// The game's scene, built in code from the real classes as a designer would lay it out in
    /// the editor: blank placeholder art, every manager with its inspector fields, the prefabs they
    /// instantiate and the buttons wired to their handlers.
    /// </summary>
    public sealed class GameScene
    {
        /// <summary>
        /// Layer index given to every target part. Knives and the aim controller get the mask 1
        /// &lt;&lt; 8, which is 256, so they select only this layer.
        /// </summary>
        public const int TargetLayer = 8;
        /// <summary>
        /// Count of knife prefabs, skin entries, skin buttons and skin-grid instances. MakeSkins
        /// takes knives[i] for skin i, so its list must not outgrow this.
        /// </summary>
        private const int SkinCount = 12;

        /// <summary>
        /// Holds every button from AddButton, keyed by name, plus the fader's button under
        /// CloseBundle. Adding a name twice keeps only the later button.
        /// </summary>
        public readonly Dictionary<string, Button> Buttons = new Dictionary<string, Button>();
        public readonly List<Canvas> Canvases = new List<Canvas>();
        /// <summary>
        /// Holds every panel from Panel in creation order. Make finds PromoPanel here by name after
        /// MakeUi.
        /// </summary>
        public readonly List<RectTransform> Panels = new List<RectTransform>();

        public Camera Camera;
        public UIManager UiManager;
        public ThrowManager ThrowManager;
        public Transform Magazine;
        public Transform Hand;
        public Transform Board;
        public BoardController BoardController;
        public BackgroundController Background;
        public EffectsManager Effects;
        public Image LevelBar;
        public RectTransform TimerBar;
        public Transform[] SkinKnives;
        /// <summary>
        /// Filled by MakeBackground and handed to MakeCommonAssets, so the background controller
        /// and the common assets share the same config assets.
        /// </summary>
        private BackgroundConfig[] backgrounds;

        /// <summary>
        /// The constructor does nothing. All building happens in Make, so Create is the way to get
        /// a populated scene.
        /// </summary>
        public static GameScene Create()
        {
            var scene = new GameScene();
            scene.Make();
            return scene;
        }

        /// <summary>
        /// Objects are first created with bare components. Their fields are filled later, once
        /// every object they refer to exists; the levelManager, gameManager and skinManager fields,
        /// for example, are set near the end.
        /// </summary>
        private void Make()
        {
            // At z -10 the camera sits in front of the objects built here, which lie between z -1
            // and 5. An orthographicSize of 5 shows 10 world units vertically.
            var cameraObject = Empty("Main Camera", null, 0f, 0f, -10f);
            cameraObject.tag = "MainCamera";
            Camera = Add<Camera>(cameraObject, "orthographicSize", 5f);

            // Its fields are filled in MakeUi, once the camera, the top panel and the promo
            // objects exist.
            var optimizer = Empty("TallDeviceOptimizer", null).AddComponent<TallDeviceOptimizer>();
            Background = MakeBackground();
            // The two transforms come back as out values because the skin view and the skin
            // instances below are parented to them.
            MakeBoard(out Transform skinGrid, out Transform selectedSkinHolder);

            // Managers, each on its own object (a message goes to every script of an object), in
            // the order their Awake and Start need one another; the round's counters are saved
            // before the game-over handlers that report or check them.
            var levelManager = Empty("LevelManager", null).AddComponent<LevelManager>();
            Empty("ProgressManager", null).AddComponent<ProgressManager>();
            var gameManager = Empty("GameManager", null).AddComponent<GameManager>();
            UiManager = Empty("UIManager", null).AddComponent<UIManager>();
            var audioManager = Empty("AudioManager", null);
            // The AudioSource shares the AudioManager's object.
            audioManager.AddComponent<AudioSource>();
            Add<AudioManager>(audioManager,
                "knifeHitAudioClip", Clip("knife hit"), "knifeThrowAudioClip", Clip("knife throw"), "clickAudioClip", Clip("click"));
            var popUpManager = Empty("PopUpManager", null).AddComponent<PopUpManager>();
            var skinManager = Empty("SkinManager", null).AddComponent<SkinManager>();
            var adsManager = Empty("AdsManager", null).AddComponent<AdsManager>();
            Empty("Analytics", null).AddComponent<Analytics>();
            var secondChance = Empty("SecondChanceController", null).AddComponent<SecondChanceController>();
            // Set passes values unchanged, so each literal's type must match its field: the loss
            // count is the int 2, while the others are floats.
            var timeManager = Add<TimeManager>(Empty("TimeManager", null),
                "startTimerBlinkFrom", 5f, "applyMitigationsAfterNthLoss", 2,
                "additionalTimePercentForEachLoss", 0.1f, "additionalTimeBonusPercentForEachLoss", 0.05f);
            var socialLinks = Empty("SocialLinks", null).AddComponent<SocialLinks>();
            var bundles = Empty("BundledButtonsController", null).AddComponent<BundledButtonsController>();
            Effects = MakeEffects();
            Empty("ExplodeManager", null).AddComponent<ExplodeManager>();

            // Four rows for three targets, so a moving target finds a free row.
            var grid = Add<TargetGrid>(Empty("TargetGrid", null, 0f, 1f), "cellSize", 0.55f, "rowMargin", 1.2f, "gridWidth", 3, "gridHeight", 4);
            var targetManager = Add<TargetManager>(Empty("TargetManager", null),
                "targetGrid", grid, "temporaryTargetProbability", 0.5f,
                "movingTargetMinMaxSpeeds", new Vector2(1.5f, 2.5f), "temporaryTargetMinMaxLifetime", new Vector2(4f, 8f));

            // Aim reacts to a knife's landing before the throw manager, which may end the round.
            var reticle = Empty("Reticle", null);
            Empty("Ring", reticle.transform);
            Empty("Dot", reticle.transform);
            // Created here so its fields can later point at the throw point made below.
            var aim = Empty("AimController", null).AddComponent<AimController>();
            GameObject[] knives = MakeKnives();
            // One object is both the ThrowManager's home and the throw position for the aim and
            // the tutorial. At y -3.5 it sits near the bottom of the 10-unit view.
            var throwPoint = Empty("ThrowManager", null, 0f, -3.5f);
            Magazine = Empty("Magazine", null, 2.3f, -3.2f).transform;
            // KnifeMagazine is a plain object made with new and filled by Set before it is stored.
            // knifePrefab is knives[0], the first skin. Curve(0f, 1f) has flat end tangents and so
            // eases in and out, while Linear() moves at a constant rate.
            ThrowManager = Add<ThrowManager>(throwPoint,
                "knifeMagazine", Set(new KnifeMagazine(), "knifeMagazineTransform", Magazine, "knifeMagazineMargin", 0.35f,
                    "knifeScale", 0.5f, "transitionDuration", 0.15f),
                "knifePrefabs", knives, "knifePrefab", knives[0], "knifeGroundImpactPrefab", MakeGroundImpact(),
                "throwDuration", 0.25f, "knifeThrowPositionCurve", Curve(0f, 1f), "knifeThrowRotationCurve", Linear());
            // reticleTranform is the field's own spelling. Set matches names exactly and throws
            // MissingMemberException when none matches. The int mask converts implicitly to
            // LayerMask.
            Set(aim, "reticleTranform", reticle.transform, "sensitivity", 1f, "minThrowDistance", 0.5f,
                "throwPosTransform", throwPoint.transform, "targetLayerMask", (LayerMask)(1 << TargetLayer));

            // The tutorial hand waits off screen; its animator must be found while it is active.
            Hand = Empty("TutorialHand", null, 0f, -20f).transform;
            Empty("HandSprite", Hand).AddComponent<Animator>();
            var tutorialReticle = Empty("TutorialReticle", null);
            tutorialReticle.SetActive(false);
            // The fade sits at z -1, nearer the camera than the targets. Its sorting order of 50
            // puts it above the target parts' 1 and 2 but below the score pops' 100.
            var fade = SpriteObject("TutorialFade", null, 0f, 0f, -1f, 50);
            fade.gameObject.SetActive(false);
            var tutorialManager = Add<TutorialManager>(Empty("TutorialManager", null),
                "handTransform", Hand, "reticleTranform", tutorialReticle.transform, "throwPositionTransform", throwPoint.transform,
                "fadeImage", fade, "tutorialPhases", 2, "fadeOpacity", 0.6f, "handMoveAnimDuration", 0.5f,
                "holdAnimDuration", 0.5f, "startDelay", 0.5f, "cicleDelay", 0.5f);

            // Three rows by four columns gives 12 cells, one per skin in SkinCount.
            var skinView = Add<SkinViewController>(Empty("SkinViewController", null),
                "silhouetteParentTransform", skinGrid, "knifeSilhouetteMaterial", new Material(), "skinViewTransform", skinGrid,
                "selectedSkinHolder", selectedSkinHolder, "lockedSkinColor", new Color(0.1f, 0.1f, 0.1f),
                "width", 4f, "height", 3f, "rows", 3, "columns", 4, "knifeScale", 0.5f, "selectedKnifeScale", 1.2f,
                "knifeTransitionDuration", 0.3f);
            // Instances, not the prefabs, go under the skin grid, and index i matches skin i in
            // MakeSkins.
            SkinKnives = new Transform[SkinCount];
            for (int i = 0; i < SkinCount; i++)
            {
                SkinKnives[i] = UnityEngine.Object.Instantiate(knives[i], skinGrid).transform;
            }

            // Arguments are evaluated left to right, so MakeCommonAssets assigns simpleTarget and
            // movingTarget before the Level calls further on read them. Level 3 splits its spawns
            // 0.6 and 0.4, which sum to 1.
            Set(levelManager, "gameManager", gameManager, "uiManager", UiManager, "background", Background,
                "commonAssets", MakeCommonAssets(backgrounds, out GameObject simpleTarget, out GameObject movingTarget),
                "levels", new[]
                {
                    Level("Level 1", LevelConfig.ValueType.Fixed, 10, LevelConfig.ValueType.Fixed, 20f, false, TargetEntry(simpleTarget, 1f)),
                    Level("Level 2", LevelConfig.ValueType.Incremental, 5, LevelConfig.ValueType.Incremental, 5f, true, TargetEntry(simpleTarget, 1f)),
                    Level("Level 3", LevelConfig.ValueType.Incremental, 5, LevelConfig.ValueType.Fixed, 30f, false,
                        TargetEntry(simpleTarget, 0.6f), TargetEntry(movingTarget, 0.4f))
                });
            // The UIManager also fills the menuManager field.
            Set(gameManager, "timeManager", timeManager, "throwManager", ThrowManager, "aimManager", aim,
                "targetManager", targetManager, "menuManager", UiManager, "initialKnifeCount", 5, "maxKnifeCount", 8);
            Set(skinManager, "skins", MakeSkins(knives));

            MakeUi(optimizer, popUpManager, adsManager, secondChance, bundles, skinManager, socialLinks, tutorialManager, gameManager);
            // Added after MakeUi, which creates PromoPanel. Find returns the first panel with that
            // name, or null, which would make the button a root object.
            AddButton("Promo", Panels.Find(p => p.name == "PromoPanel"), 0f, 0f, () => adsManager.OnPromoClick(true));
        }

        /// <summary>
        /// Builds two background configs and keeps them in the backgrounds field before the
        /// controller receives them. The background sits at z 5, behind the board at z 1 and the
        /// targets near z 0.
        /// </summary>
        private BackgroundController MakeBackground()
        {
            backgrounds = new[] { MakeBackgroundConfig("Meadow", new Color(0.4f, 0.3f, 0.2f)), MakeBackgroundConfig("Desert", new Color(0.8f, 0.6f, 0.3f)) };
            var backgroundObject = Empty("Background", null, 0f, 0f, 5f);
            var spriteRenderer = Add<SpriteRenderer>(backgroundObject, "sprite", BlankSprite(1080f, 1920f));
            var anchors = backgroundObject.AddComponent<CameraAnchorController>();
            // The logo starts at y 3.8, the same point passed as logoMainPosition.
            var logo = Empty("Logo", null, 0f, 3.8f);
            SpriteObject("LogoText", logo.transform);
            var controller = Add<BackgroundController>(backgroundObject,
                "backgrounds", backgrounds,
                "backgroundSpriteRend", spriteRenderer, "backgroundMaterial", new Material(),
                "decorationMaterial1", new Material(), "decorationMaterial2", new Material(),
                "transitionOpeningMaxSize", 2f, "backgroundTransitionDuration", 1f, "backgroundTransitionEase", Curve(0f, 1f),
                "peakyKnivesLogo", logo.transform, "logoMainPosition", new Vector3(0f, 3.8f, 0f),
                "logoSecondaryPos", new Vector3(0f, 4.4f, 0f));
            return controller;
        }

        /// <summary>
        /// Each config owns a decorations object with two corner-anchored sprites, made a prefab
        /// before the asset refers to it. The bottom-left tree gets scale true and the top-right
        /// rock gets false.
        /// </summary>
        private static BackgroundConfig MakeBackgroundConfig(string name, Color subsurface)
        {
            var decorations = Empty(name + " decorations", null);
            var left = SpriteObject("Tree", decorations.transform);
            Add<CameraAnchoredObject>(left.gameObject, "anchorPoint", CameraAnchorPoint.BottomLeft, "scale", true);
            var right = SpriteObject("Rock", decorations.transform);
            Add<CameraAnchoredObject>(right.gameObject, "anchorPoint", CameraAnchorPoint.TopRight, "scale", false);
            Prefab(decorations);
            return Asset<BackgroundConfig>(name, "backgroundSprite", BlankSprite(1080f, 1920f), "decorations", decorations,
                "shadowColor", new Color(0f, 0f, 0f, 0.5f), "subsurfaceColor", subsurface);
        }

        /// <summary>
        /// The board at z 1 holds two holders: the knife holder at y 0.5 with the skin grid, and
        /// the demo holder at y -2 with the selected-skin slot. Board and BoardController are kept
        /// on the scene.
        /// </summary>
        private void MakeBoard(out Transform skinGrid, out Transform selectedSkinHolder)
        {
            var board = Empty("Board", null, 0f, 0f, 1f);
            Board = board.transform;
            var knifeHolder = Empty("KnifeHolder", Board, 0f, 0.5f);
            skinGrid = Empty("SkinGrid", knifeHolder.transform).transform;
            var demoHolder = Empty("DemoKnifeHolder", Board, 0f, -2f);
            selectedSkinHolder = Empty("SelectedSkinHolder", demoHolder.transform).transform;
            BoardController = Add<BoardController>(board,
                "knifeHolder", knifeHolder.transform, "knifeHolderSmallScale", 0.6f,
                "demoKnifeHolder", demoHolder.transform, "demoKnifeHolderSmallScale", 0.5f,
                "normalPos", 0f, "closePos", -3f, "openPos", 1f, "transitionEasing", Ease.OutQuint, "transitionDuration", 0.4f);
        }

        /// <summary>
        /// The clip has only its name set.
        /// </summary>
        private static AudioClip Clip(string name) => new AudioClip { name = name };

        /// <summary>
        /// Every particle object is a child of the manager, and the destroy trail starts inactive.
        /// The hit wave gets its ParticleSystemRenderer before its ParticleSystem.
        /// sequentialPerfectShakeStrengths has five entries, and the first two are zero.
        /// </summary>
        private EffectsManager MakeEffects()
        {
            var effects = Empty("EffectsManager", null);
            var hitWave = Empty("HitWave", effects.transform);
            hitWave.AddComponent<ParticleSystemRenderer>();
            var trail = Empty("DestroyTrail", effects.transform);
            trail.SetActive(false);
            // Curve(0f, 1.2f, 1f) peaks at 1.2 at time 0.5 and settles at 1, so a pop's scale
            // overshoots before resting. Curve(0f, 0f, 1f) stays at 0 until 0.5, then rises to 1.
            return Add<EffectsManager>(effects,
                "cameraShakeDuration", 0.3f, "sequentialPerfectShakeStrengths", new[] { 0f, 0f, 0.1f, 0.15f, 0.2f },
                "hitWaveParticle", hitWave.AddComponent<ParticleSystem>(), "hitWavePositionOffset", new Vector3(0f, 0f, -0.1f),
                "woodParticle", Empty("Wood", effects.transform).AddComponent<ParticleSystem>(),
                "woodPerfectParticle", Empty("WoodPerfect", effects.transform).AddComponent<ParticleSystem>(),
                "dustParticle", Empty("Dust", effects.transform).AddComponent<ParticleSystem>(),
                "trailParticleSystemForDestroyingTarget", trail.AddComponent<ParticleSystem>(),
                "hitScorePopPrefab", Pop("+1"), "perfectHitScorePopPrefab", Pop("+3"), "perfectPopPrefab", Pop("Perfect!"),
                "scorePopPositionAnimCurve", Curve(0f, 1f), "scorePopScaleAnimCurve", Curve(0f, 1.2f, 1f),
                "scorePopFadeAnimCurve", Curve(0f, 0f, 1f), "scorePopMagnitude", 0.6f, "scorePopDuration", 0.6f);
        }

        /// <summary>
        /// Each pop is a root sprite object named by its text, drawn at sorting order 100 and
        /// passed through Prefab.
        /// </summary>
        private static GameObject Pop(string name) => Prefab(SpriteObject(name, null, 0f, 0f, 0f, 100).gameObject);

        /// <summary>
        /// Builds one prefab per skin. Each has a sprite child, a HitPoint child, a WeaponTrail on
        /// the root and a Knife whose targetLayer mask matches the target parts' layer.
        /// </summary>
        private static GameObject[] MakeKnives()
        {
            var knives = new GameObject[SkinCount];
            for (int i = 0; i < SkinCount; i++)
            {
                var knife = Empty("Knife " + i, null);
                SpriteObject("Sprite", knife.transform);
                Add<Knife>(knife, "hitPoint", Empty("HitPoint", knife.transform).transform, "trail", knife.AddComponent<WeaponTrail>(),
                    "targetLayer", (LayerMask)(1 << TargetLayer), "hitKnifeMaskThreshold", 0.5f);
                knives[i] = Prefab(knife);
            }
            return knives;
        }

        /// <summary>
        /// A sprite root with a particle child, made a prefab and used as the ThrowManager's ground
        /// impact.
        /// </summary>
        private static GameObject MakeGroundImpact()
        {
            var impact = SpriteObject("GroundImpact", null).gameObject;
            Empty("ImpactDust", impact.transform).AddComponent<ParticleSystem>();
            return Prefab(impact);
        }

        /// <summary>
        /// One broken-target prefab serves both targets as their destroyedPrefab. Its three pieces
        /// sit at x = (i - 1) * 0.2 and y = 0.1 * (i % 2), which gives (-0.2, 0), (0, 0.1) and
        /// (0.2, 0), and each has a Rigidbody2D.
        /// </summary>
        private static CommonAssets MakeCommonAssets(BackgroundConfig[] backgrounds, out GameObject simpleTarget, out GameObject movingTarget)
        {
            var broken = Empty("BrokenTarget", null);
            for (int i = 0; i < 3; i++)
            {
                SpriteObject("Piece " + i, broken.transform, (i - 1) * 0.2f, 0.1f * (i % 2)).gameObject.AddComponent<Rigidbody2D>();
            }
            broken.AddComponent<Exploder>();
            Set(broken.GetComponent<Exploder>(), "force", 4f);
            Prefab(broken);

            // The simple target's timer bar hangs below it at y -0.65 and starts inactive. Only
            // its Fill sprite is handed to the target.
            simpleTarget = Empty("SimpleTarget", null);
            var simple = simpleTarget.AddComponent<SimpleTarget>();
            var timerBar = Empty("TimerBar", simpleTarget.transform, 0f, -0.65f);
            timerBar.SetActive(false);
            Set(simple, "timerBarTransform", SpriteObject("Fill", timerBar.transform).transform);
            TargetParts(simple, TargetType.Simple, new Color(0.8f, 0.6f, 0.3f), broken);

            movingTarget = Empty("MovingTarget", null);
            var moving = movingTarget.AddComponent<MovingTarget>();
            // Two wheel sprites sit at x -0.3 and 0.3, y -0.5, with the wheel radius given as
            // 0.15.
            Set(moving, "wheelRadius", 0.15f, "wheels", new[]
            {
                SpriteObject("Wheel L", movingTarget.transform, -0.3f, -0.5f).transform,
                SpriteObject("Wheel R", movingTarget.transform, 0.3f, -0.5f).transform
            });
            TargetParts(moving, TargetType.Moving, new Color(0.5f, 0.7f, 0.3f), broken);

            // allTargets holds the Target components, not their GameObjects, with the simple
            // target first and the moving target second.
            return Asset<CommonAssets>("CommonAssets", "allTargets", new Target[] { simple, moving },
                "allBackgroundConfigs", backgrounds);
        }

        /// <summary>
        /// A side ring and a centre in front of it (lower z), both on the target layer.
        /// </summary>
        private static void TargetParts(Target target, TargetType type, Color color, GameObject broken)
        {
            Set(target, "targetType", type, "color", color, "destroyedPrefab", broken);
            // The z value drives three choices: a negative z marks the centre, gives it sorting
            // order 2 over the side's 1, and sets PartType.Center. Giving the side a negative z
            // would make both parts centres.
            foreach (var (name, radius, z) in new[] { ("Side", 0.5f, 0f), ("Centre", 0.2f, -0.1f) })
            {
                var part = SpriteObject(name, target.transform, 0f, 0f, z, z < 0f ? 2 : 1).gameObject;
                // Layer 8 matches the mask given to the knives and the aim controller.
                part.layer = TargetLayer;
                part.tag = "Target";
                // Radii of 0.5 and 0.2 make the centre a smaller circle inside the side.
                Add<CircleCollider2D>(part, "radius", radius);
                Add<TargetPart>(part, "target", target, "part", z < 0f ? TargetPart.PartType.Center : TargetPart.PartType.Side);
            }
            // Prefab runs on the whole target object after both parts are added.
            Prefab(target.gameObject);
        }

        /// <summary>
        /// score fills both scoreToPass and incrementalScore, and time fills both time and
        /// incrementalTime, whatever ValueType is passed. Every level gets the same hit bonuses of
        /// 0.1 and 0.2.
        /// </summary>
        private static LevelConfig Level(string name, LevelConfig.ValueType scoreType, int score, LevelConfig.ValueType timeType, float time,
            bool temporaryTargets, params TargetConfig[] targets)
        {
            return Asset<LevelConfig>(name, "scoreType", scoreType, "scoreToPass", score, "incrementalScore", score,
                "timerType", timeType, "time", time, "incrementalTime", time, "timeBonusForHit", 0.1f,
                "timeBonusForPerfectHit", 0.2f, "spawnTemporaryTargets", temporaryTargets, "targets", targets);
        }

        /// <summary>
        /// TargetConfig is made with new and filled by Set. The probability is stored as given,
        /// without normalising.
        /// </summary>
        private static TargetConfig TargetEntry(GameObject prefab, float probability)
        {
            return Set(new TargetConfig(), "prefabOfTarget", prefab, "probability", probability);
        }

        /// <summary>
        /// Skin i takes knives[i], so these twelve entries must stay in step with MakeKnives. Odd
        /// positions (1, 3, 5 and so on) get demoRotated true. Only the last two carry video
        /// counts, 2 and 3; the rest pass -1.
        /// </summary>
        private static SkinData[] MakeSkins(GameObject[] knives)
        {
            var skins = new[]
            {
                Skin("The classic knife", UnlockConditions.HighScore, SkinData.ConditionType.Greater, -1, -1),
                Skin("Score 10 points", UnlockConditions.HighScore, SkinData.ConditionType.Greater, 10, -1),
                Skin("Reach level 3", UnlockConditions.ReachedLevel, SkinData.ConditionType.Greater, 3, -1),
                Skin("Play 3 games", UnlockConditions.TimesPlayed, SkinData.ConditionType.Greater, 3, -1),
                Skin("Unlock 2 skins", UnlockConditions.SkinsUnlocked, SkinData.ConditionType.Greater, 2, -1),
                Skin("Throw 25 knives", UnlockConditions.NumberOfKnivesThrown, SkinData.ConditionType.Greater, 25, -1),
                Skin("Hit 15 targets", UnlockConditions.NumberOfTargetsShot, SkinData.ConditionType.Greater, 15, -1),
                Skin("Make 8 perfect shots", UnlockConditions.NumberOfPerfectShots, SkinData.ConditionType.Greater, 8, -1),
                Skin("Play 2 days in a row", UnlockConditions.NumberOfDaysPlayedInARow, SkinData.ConditionType.Equals, 2, -1),
                Skin("Play on your 5th day", UnlockConditions.N_thDayPlayed, SkinData.ConditionType.Equals, 5, -1),
                Skin("Watch 2 videos or score 200", UnlockConditions.HighScore, SkinData.ConditionType.Greater, 200, 2),
                Skin("Watch 3 videos or play 100 games", UnlockConditions.TimesPlayed, SkinData.ConditionType.Greater, 100, 3)
            };
            for (int i = 0; i < skins.Length; i++)
            {
                Set(skins[i], "knifePrefab", knives[i], "demoRotated", i % 2 == 1);
            }
            return skins;
        }

        private static SkinData Skin(string text, UnlockConditions condition, SkinData.ConditionType type, int value, int videos)
        {
            return Set(new SkinData(), "conditionText", text, "unlockCondition", condition, "conditionType", type,
                "conditionValue", value, "numberOfVideoAdsToUnlock", videos);
        }

        /// <summary>
        /// Every button is an Image of 160 by 80 on a new UI object. A null onClick leaves it
        /// without a listener, as WatchVideo is. The name both labels the object and keys Buttons.
        /// </summary>
        private Button AddButton(string name, Transform parent, float x, float y, UnityEngine.Events.UnityAction onClick)
        {
            var button = ImageObject(name, parent, x, y, 160f, 80f).gameObject.AddComponent<Button>();
            if (onClick != null)
            {
                button.onClick.AddListener(onClick);
            }
            Buttons[name] = button;
            return button;
        }

        /// <summary>
        /// Also records the canvas in Canvases, in creation order.
        /// </summary>
        private Canvas AddCanvas(string name)
        {
            var canvas = CanvasObject(name);
            Canvases.Add(canvas);
            return canvas;
        }

        /// <summary>
        /// Panels default to 800 by 600 and are recorded in Panels.
        /// </summary>
        private RectTransform Panel(string name, Transform parent, float x = 0f, float y = 0f, float width = 800f, float height = 600f)
        {
            var panel = Ui(name, parent, x, y, width, height);
            Panels.Add(panel);
            return panel;
        }

        /// <summary>
        /// Adds a CanvasGroup on the rect's own object. Alpha 0 with interactable false makes an
        /// element start unseen and unclickable. Returns the same rect so calls nest, and the group
        /// can later be fetched with GetComponent.
        /// </summary>
        private static RectTransform WithGroup(RectTransform rect, float alpha = 1f, bool interactable = true)
        {
            Add<CanvasGroup>(rect.gameObject, "alpha", alpha, "interactable", interactable);
            return rect;
        }

        /// <summary>
        /// Builds the canvases in turn and wires each button to a manager method or a lambda. The
        /// UIManager's fields are filled last from what every earlier section made, so those
        /// sections must run before that final Set.
        /// </summary>
        private void MakeUi(TallDeviceOptimizer optimizer, PopUpManager popUpManager, AdsManager adsManager, SecondChanceController secondChance,
            BundledButtonsController bundles, SkinManager skinManager, SocialLinks socialLinks, TutorialManager tutorialManager, GameManager gameManager)
        {
            // Gameplay canvas: top panel with score, level bar and timer; pop messages; second chance; promo.
            var hud = AddCanvas("GameCanvas").transform;
            // A full-width strip of 1080 by 150. The optimizer later receives 220 for it as
            // gameplayTopPanelHeight.
            var topPanel = Panel("TopPanel", hud, 0f, 0f, 1080f, 150f);
            var scoreText = TextObject("Score", topPanel, "0");
            // Kept on the scene so callers can read the level and timer bars; the timer bar is
            // exposed as its RectTransform.
            LevelBar = ImageObject("LevelBar", topPanel, 0f, -40f, 600f, 20f);
            TimerBar = ImageObject("TimerBar", topPanel, 0f, -70f, 600f, 20f).rectTransform;
            var noKnives = ImageObject("NoKnivesLeft", hud, 0f, 200f);
            TextObject("Message", noKnives.transform, "No knives left!");
            // The no-knives and no-time messages share one position and start hidden.
            noKnives.gameObject.SetActive(false);
            var noTime = ImageObject("NoTimeLeft", hud, 0f, 200f);
            TextObject("Message", noTime.transform, "No time left!");
            noTime.gameObject.SetActive(false);

            // The second-chance panel starts hidden twice over: it is inactive, and its
            // CanvasGroup has alpha 0 and is not interactable.
            var secondChancePanel = WithGroup(Panel("SecondChancePanel", hud), 0f, false);
            TextObject("Title", secondChancePanel, "Second chance?", 0f, 200f);
            var accept = AddButton("SecondChanceAccept", secondChancePanel, 0f, 0f, secondChance.OnSecondChanceAcceptButton);
            TextObject("Label", accept.transform, "Watch a video to continue");
            // The play timer image sits on the accept button and goes to the controller along with
            // it.
            var playTimer = ImageObject("PlayTimer", accept.transform);
            AddButton("SecondChanceSkip", secondChancePanel, 0f, -150f, secondChance.OnSecondChanceSkipButton);
            secondChancePanel.gameObject.SetActive(false);
            Set(secondChance, "playButtonTransform", accept.transform, "playTimerImage", playTimer, "playButtonMaxScale", 1.2f,
                "startDelay", 1f, "animDuration", 5f, "scaleAnimationCycles", 5);

            var promo = Panel("PromoPanel", hud, 0f, -300f, 600f, 500f);
            var promoImage = ImageObject("PromoImage", promo);
            // ImageObject builds on Ui, so each button's transform is a RectTransform and the
            // as-cast succeeds.
            var noAds = WithGroup(AddButton("NoAds", hud, 400f, -800f, popUpManager.ShowNoAdsPopUp).transform as RectTransform);
            var back = WithGroup(AddButton("Back", hud, -400f, 800f, UiManager.OnBackButton).transform as RectTransform);
            // AdMobIds and UnityAdsSettings are plain objects filled by nested Set calls before
            // they become field values.
            Set(adsManager, "adMobIds", Set(new AdMobIds(), "gameIdAndroid", "admob-app", "bannerAdIdAndroid", "admob-banner",
                    "interstitialAdIdAndroid", "admob-interstitial"),
                "unityAdsSettings", Set(new UnityAdsSettings(), "gameIdAndroid", "unity-game", "interstitialPlacementIdAndroid", "video",
                    "incentivizedPlacementIdAndroid", "rewardedVideo"),
                "placementTag", "promo", "smallCrossPromoImage", ImageObject("SmallPromo", hud), "largeCrossPromoObject", promo,
                "largeCrossPromoImage", promoImage, "noAdsButton", noAds.gameObject);
            // noAds goes in here as its RectTransform, while the UIManager later receives its
            // CanvasGroup and its GameObject.
            Set(optimizer, "cam", Camera, "targetCameraSize", 5.6f, "cameraPositionOffset", new Vector3(0f, -0.4f, 0f),
                "gameplayTopPanelRect", topPanel, "gameplayTopPanelHeight", 220f, "crossPromoObject", promo,
                "crossPromoObjectPosY", -250f, "crossPromoObjectScale", 0.9f, "noAdsObject", noAds, "noAdsScale", 0.8f, "noAdsPosX", 380f);

            // Main menu.
            var menu = AddCanvas("MainMenuCanvas");
            var levelText = TextObject("Level", menu.transform, "1", 0f, 500f);
            var highScoreText = TextObject("HighScore", menu.transform, "0", 0f, 420f);
            AddButton("Start", menu.transform, 0f, -300f, UiManager.OnStartButton);
            AddButton("Skins", menu.transform, -300f, -500f, UiManager.OnSkinsButton);
            AddButton("Leaderboard", menu.transform, 0f, -500f, UiManager.OnLeaderboardButton);
            AddButton("Share", menu.transform, 300f, -500f, UiManager.OnShareButton);
            AddButton("RateUs", menu.transform, 300f, -650f, UiManager.OnRateUsButton);
            var tutorial = WithGroup(AddButton("Tutorial", menu.transform, -300f, -650f, tutorialManager.OnTutorialButton).transform as RectTransform);
            // Each bundle sits at the same point as the button that opens it, and the lambdas
            // capture the bundle so the handler receives it as an argument.
            var settingsBundle = Ui("SettingsBundle", menu.transform, -400f, -800f);
            var socialBundle = Ui("SocialBundle", menu.transform, 400f, -800f);
            AddButton("Settings", menu.transform, -400f, -800f, () => bundles.OnSettingsButton(settingsBundle));
            AddButton("Socials", menu.transform, 400f, -800f, () => bundles.OnSocialButton(socialBundle));
            // The toggle buttons live inside the settings bundle and start hidden behind a group
            // at alpha 0. The UIManager receives only the AudioOn and VibrationOn images placed on
            // them.
            var audioOn = ImageObject("AudioOn", WithGroup(AddButton("Audio", settingsBundle, 0f, 0f, UiManager.ToggleAudio).transform as RectTransform, 0f, false));
            var vibrationOn = ImageObject("VibrationOn", WithGroup(AddButton("Vibration", settingsBundle, 0f, 0f, UiManager.ToggleVibration).transform as RectTransform, 0f, false));
            // The social buttons likewise start hidden inside the social bundle, all at one point.
            WithGroup(AddButton("Twitter", socialBundle, 0f, 0f, socialLinks.OnTwitterButton).transform as RectTransform, 0f, false);
            WithGroup(AddButton("Facebook", socialBundle, 0f, 0f, socialLinks.OnFacebookButton).transform as RectTransform, 0f, false);
            WithGroup(AddButton("Instagram", socialBundle, 0f, 0f, socialLinks.OnInstagramButton).transform as RectTransform, 0f, false);
            // An empty UI object, handed to the UIManager as rateUsButtonAndroid.
            var rateUsAndroid = Ui("RateUsAndroid", menu.transform).gameObject;

            // Level passed.
            var levelPassed = AddCanvas("LevelPassedCanvas");
            TextObject("Title", levelPassed.transform, "Level passed!", 0f, 400f);
            var passedLevelText = TextObject("PassedLevel", levelPassed.transform, "0", 0f, 300f);
            AddButton("NextLevel", levelPassed.transform, 0f, -300f, UiManager.OnNextLevelButton);
            AddButton("ShareScore", levelPassed.transform, 0f, -450f, socialLinks.OnShareScoreButton);

            // Skins menu.
            var skinsCanvas = AddCanvas("SkinViewCanvas");
            var skinsPanel = Panel("SkinViewPanel", skinsCanvas.transform);
            // Skins sit in rows of four. x = (i % 4 - 1.5) * 200 gives -300, -100, 100 and 300. y
            // = 200 - i / 4 * 200 uses integer division, so rows fall at 200, 0 and -200. Skin 5
            // lands at (-100, 0).
            for (int i = 0; i < SkinCount; i++)
            {
                // A fresh copy is taken each pass because a for-loop variable is shared across
                // passes, and every lambda would otherwise see its final value, 12.
                int skin = i;
                AddButton("Skin" + i, skinsPanel, (i % 4 - 1.5f) * 200f, 200f - i / 4 * 200f, () => skinManager.SelectSkin(skin));
            }
            // Only the GameObject is kept; it goes to the UIManager as UnlockAllSkinsButton.
            var unlockAll = AddButton("UnlockAllSkins", skinsPanel, 0f, -400f, popUpManager.ShowUnlockAllSkinsPopUp).gameObject;

            // Popups: the locked skin popup, the new skin mini popup and the purchase popup.
            var popups = AddCanvas("PopupCanvas");
            var popupPanel = WithGroup(Panel("SkinPopup", popups.transform));
            // The knife, condition text, progress, video count and buttons are all children of one
            // Popup rect, which also serves as the conditionsWrapper.
            var popup = Ui("Popup", popupPanel);
            var knifeImage = ImageObject("Knife", popup, 0f, 150f);
            var challenge = TextObject("Condition", popup, "", 0f, 50f);
            var progress = Ui("Progress", popup, 0f, -20f).gameObject;
            var progressText = TextObject("ProgressText", progress.transform, "");
            var progressBar = ImageObject("ProgressBar", progress.transform);
            var videosLeft = TextObject("VideosLeft", popup, "", 0f, -100f);
            var watchVideo = AddButton("WatchVideo", popup, 0f, -180f, null);
            AddButton("ClosePopup", popup, 300f, 250f, () => popUpManager.HidePopUp(true));
            // The mini popup is a small 400 by 150 panel at the upper left.
            var miniPopup = Panel("NewSkinPopup", popups.transform, -400f, 700f, 400f, 150f);
            TextObject("Title", miniPopup, "New skin!");
            var miniKnife = ImageObject("Knife", miniPopup);
            var purchasePanel = WithGroup(Panel("PurchasePopup", popups.transform));
            var purchasePopup = Ui("Purchase", purchasePanel);
            // Each buy button notifies the UIManager first, then calls Store.Buy with the product
            // id and the matching manager's completed and failed handlers.
            var buyNoAds = AddButton("BuyNoAds", purchasePopup, 0f, 0f, () =>
            {
                UiManager.OnPurchaseButton();
                Store.Buy("no_ads", adsManager.OnNoAdsPurchaseCompleted, adsManager.OnNoAdsPurchaseFailed);
            }).gameObject;
            var buyAllSkins = AddButton("BuyAllSkins", purchasePopup, 0f, 0f, () =>
            {
                UiManager.OnPurchaseButton();
                Store.Buy("all_skins", skinManager.OnAllSkinsPurchaseCompleted, skinManager.OnAllSkinsPurchaseFailed);
            }).gameObject;
            AddButton("ClosePurchase", purchasePopup, 300f, 250f, popUpManager.HidePurchasePopup);
            // The popup and purchase panels are passed as their CanvasGroups, which exist because
            // WithGroup added them.
            Set(popUpManager, "miniPopupShowEase", Ease.OutCubic, "miniPopupHideEase", Ease.InQuint, "popupShowEase", Ease.OutCubic,
                "popupHideEase", Ease.InQuint, "noAdsPurchaseButton", buyNoAds, "unlockAllSkinsPurchaseButton", buyAllSkins,
                "popupCanvas", popups, "miniPopup", miniPopup, "popupPanel", popupPanel.GetComponent<CanvasGroup>(),
                "purchasePanel", purchasePanel.GetComponent<CanvasGroup>(), "purchasePopup", purchasePopup, "popup", popup,
                "knifeImage", knifeImage, "miniPopupKnifeImage", miniKnife, "popUpChallengeText", challenge,
                "progressIndicator", progress, "conditionsWrapper", popup.gameObject, "progressText", progressText,
                "progressBar", progressBar, "numberOfVideosLeftText", videosLeft, "watchVideoButton", watchVideo);

            // Foreground: where the bundled buttons open, over a dimming fader that closes them.
            var foreground = AddCanvas("ForegroundCanvas").transform;
            var fader = ImageObject("Fader", foreground, 0f, 0f, 1080f, 1920f);
            // Alpha 0 makes the fader start fully transparent.
            fader.color = new Color(0f, 0f, 0f, 0f);
            // The fader's Button is made directly rather than by AddButton, so it is registered in
            // Buttons by hand.
            fader.gameObject.AddComponent<Button>().onClick.AddListener(bundles.OnCloseForeground);
            Buttons["CloseBundle"] = fader.GetComponent<Button>();
            // Starts inactive along with its click handler.
            fader.gameObject.SetActive(false);
            var wrapper = Ui("BundleWrapper", foreground);
            // Collapse starts hidden at alpha 0 and not interactable.
            var collapse = WithGroup(Ui("Collapse", foreground), 0f, false);
            Set(bundles, "backgroundFader", fader, "openingRadius", 250f, "marginAngle", 45f, "linearMargin", 120f,
                "settingsBundleTransform", settingsBundle, "socialBundleTransform", socialBundle,
                "foregroundBundleWrapper", wrapper, "foregroundCollapseBtn", collapse);

            // Each dialog's yes handler is a UIManager method.
            var rateUs = Dialog("RateUsDialog", "Enjoying the game?", "Rate us on the store", UiManager.OnRateUsDialogYes);
            var exit = Dialog("ExitDialog", "Exit", "Do you want to quit the game?", UiManager.OnExitGameDialogYes);

            // This Set reads objects from every canvas built above, so it has to stay after them.
            // The back, tutorial and no-ads buttons go in as their CanvasGroups.
            Set(UiManager, "background", Background, "skinViewCanvas", skinsCanvas, "mainMenuCanvas", menu,
                "levelPassedCanvas", levelPassed, "popupCanvas", popups, "noKnivesLeftImage", noKnives, "noTimeLeft", noTime,
                "gameplayTopPanel", topPanel, "skinViewPanel", skinsPanel, "secondChancePanel", secondChancePanel,
                "scoreText", scoreText, "highScoreText", highScoreText, "passedLevelNumberText", passedLevelText,
                "levelBar", LevelBar, "levelBarHighlightColor", new Color(1f, 0.9f, 0.4f), "levelBarHighlightDuration", 0.3f,
                "levelBarHighlightCurve", Curve(0f, 1f, 0f), "levelText", levelText, "timerBarFill", TimerBar,
                "timerBarNormalColor", Color.white, "timerBarColorOnFill", Color.green, "timerBarDangerBlinkColor", Color.red,
                "timerBarDangerBlinkFrequency", 2f, "smallTransitionEase", Ease.OutCubic, "smallTransitionDuration", 0.3f,
                "canvasFadeDuration", 0.3f, "backButton", back.GetComponent<CanvasGroup>(), "rateUsButtonAndroid", rateUsAndroid,
                "tutorialButton", tutorial.GetComponent<CanvasGroup>(), "buttonPressedScale", 0.9f,
                "buttonPressAnimationDuration", 0.1f, "audioOnImage", audioOn, "vibrationOnImage", vibrationOn,
                "noAdsButton", noAds.GetComponent<CanvasGroup>(), "noAdsFlag", noAds.gameObject, "UnlockAllSkinsButton", unlockAll,
                "rateUsDialogController", rateUs, "exitGameDialogController", exit);
        }

        /// <summary>
        /// The yes handler is added to onYes after the title and message are set.
        /// </summary>
        private static YesNoDialogController Dialog(string name, string title, string message, UnityEngine.Events.UnityAction onYes)
        {
            var dialog = Add<YesNoDialogController>(Empty(name, null), "title", title, "message", message);
            dialog.onYes.AddListener(onYes);
            return dialog;
        }
    }
}
