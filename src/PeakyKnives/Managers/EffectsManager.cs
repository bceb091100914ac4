/*
 * Spawns the visual feedback for knife hits: a coloured hit wave, wood and dust particles,
 * floating score pops, a recoloured trail for destroyed targets and camera shakes. The particle
 * systems are single scene instances that are moved, recoloured and replayed on each call rather
 * than created per hit. Score pops are the exception: each one is instantiated, tweened with
 * DOTween and destroyed when its scale tween ends. Through NotificationManager, a streak counter
 * of consecutive centre hits rises with each centre hit and chooses a stronger shake. Any side
 * hit, missed knife, game over or level up resets the streak.
 */
using DG.Tweening;
using PeakyKnives.Objects;
using UnityEngine;

namespace PeakyKnives.Managers
{
    /// <summary>
    /// Manager that controls all special effects.
    /// </summary>
    public class EffectsManager : MonoBehaviour
    {
        [Header("Board Shake")]
        [SerializeField] private float       cameraShakeDuration             = default;
        /// <summary>
        /// Indexed by the current centre-hit streak, clamped to the array bounds, so the array must
        /// hold at least one entry.
        /// </summary>
        [SerializeField] private float []    sequentialPerfectShakeStrengths = default;
    
        [Header("Particle Systems")]
        [SerializeField] private ParticleSystem hitWaveParticle                     = default;
        [SerializeField] private Vector3        hitWavePositionOffset               = default;
        [SerializeField] private ParticleSystem woodParticle                        = default;
        [SerializeField] private ParticleSystem woodPerfectParticle                 = default;
        [SerializeField] private ParticleSystem dustParticle                        = default; 
        [SerializeField] private ParticleSystem trailParticleSystemForDestroyingTarget = default;

        [Header("Hit Score Pop Effect")] 
        [SerializeField] private GameObject hitScorePopPrefab              = default;
        [SerializeField] private GameObject perfectHitScorePopPrefab       = default;
        [SerializeField] private GameObject perfectPopPrefab               = default;
        [SerializeField] private AnimationCurve scorePopPositionAnimCurve = default;
        [SerializeField] private AnimationCurve scorePopScaleAnimCurve    = default;
        [SerializeField] private AnimationCurve scorePopFadeAnimCurve     = default;
        [SerializeField] private float       scorePopMagnitude            = default;
        [SerializeField] private float       scorePopDuration             = default;

        /// <summary>
        /// Taken from hitWaveParticle in Awake so the colour can be changed per emission.
        /// </summary>
        private Renderer hitWaveRenderer        = default;
        private Camera   cam                    = default;
        /// <summary>
        /// Length of the current run of consecutive centre hits; any non-centre event sets it back
        /// to 0.
        /// </summary>
        private int      sequentialCenterHits   = default;

        private void Awake()
        {
            NotificationManager.Subscribe(this, "OnTargetHit");
            NotificationManager.Subscribe(this, "OnKnifeHit");
            NotificationManager.Subscribe(this, "OnGameOver");
            NotificationManager.Subscribe(this, "OnLevelUp");
            hitWaveRenderer = hitWaveParticle.GetComponent<ParticleSystemRenderer>();
            cam = Camera.main;
        }

        public void SpawnHitWave(Vector3 position, Color color)
        {
            hitWaveParticle.transform.position = position + hitWavePositionOffset;
            // Colour is set through a property block on the renderer, which changes the tint
            // without editing the shared material asset.
            var parameters = new MaterialPropertyBlock();
            hitWaveRenderer.GetPropertyBlock(parameters);
            parameters.SetColor("_Color", color);
            hitWaveRenderer.SetPropertyBlock(parameters);
            // Emits exactly one particle, so each call adds a single wave at the new position and
            // colour.
            hitWaveParticle.Emit(1);
        }

        public void SpawnHitScorePop(TargetPart.PartType hitPartType, Vector3 position)
        {
            // Only Side counts as a normal hit; any other part type gets the perfect pop plus an
            // extra pop that stays in place.
            if(hitPartType == TargetPart.PartType.Side)
                SpawnPop(hitScorePopPrefab, position);
            else
            {
                SpawnPop(perfectHitScorePopPrefab, position);
                SpawnPop(perfectPopPrefab, position, false);
            }
        }

        private void SpawnPop(GameObject popPrefab, Vector3 position, bool move = true)
        {
            // Pops are parented to this manager, so they are destroyed along with it.
            GameObject popGameObject = Instantiate(popPrefab, position, Quaternion.identity, transform);
            
            if(move)
                popGameObject.transform
                             .DOMove(position + new Vector3(0, scorePopMagnitude, 0), scorePopDuration)
                             .SetEase(scorePopPositionAnimCurve);
            
            popGameObject.GetComponent<SpriteRenderer>()
                         .DOFade(0, scorePopDuration)
                         .SetEase(scorePopFadeAnimCurve);
            // Starts at zero scale so the scale curve controls how the pop grows in; the object is
            // destroyed when this scale tween completes, so all three tweens should share
            // scorePopDuration.
            popGameObject.transform.localScale = Vector3.zero;
            popGameObject.transform
                         .DOScale(1, scorePopDuration)
                         .SetEase(scorePopScaleAnimCurve)
                         .OnComplete(() => Destroy(popGameObject));
        }

        public void SpawnHitParticles(Target target, TargetPart.PartType partType)
        {
            // Centre hits use the perfect wood burst; the dust system plays for every part type.
            ParticleSystem particleSystemForWoodAndDust = partType == TargetPart.PartType.Center
                                                              ? woodPerfectParticle
                                                              : woodParticle;
            var main = particleSystemForWoodAndDust.main;
            main.startColor = target.color;
            particleSystemForWoodAndDust.transform.position = target.transform.position;
            particleSystemForWoodAndDust.Play();
            var dustMain = dustParticle.main;
            dustMain.startColor = target.color;
            dustParticle.transform.position = target.transform.position;
            dustParticle.Play();
        }

        public ParticleSystem GetTrailParticleSystemForDestroyingTarget(Target target)
        {
            ParticleSystem.MainModule mainModule = trailParticleSystemForDestroyingTarget.main;
            mainModule.startColor = target.color;
            // Returns the one shared trail system after recolouring it, so a later call recolours
            // the same instance for every caller.
            return trailParticleSystemForDestroyingTarget;
        }

        public void ShakeCamera(float shakeStrength)
        {
            cam.DOShakePosition(cameraShakeDuration, shakeStrength);
        }

        private void OnTargetHit(TargetPart.PartType partType)
        {
            if (partType == TargetPart.PartType.Center)
            {
                // Counts up before indexing, so with three strengths the first centre hit reads
                // index 1, and the second and all later ones read index 2.
                sequentialCenterHits++;
                ShakeCamera(sequentialPerfectShakeStrengths[Mathf.Clamp(sequentialCenterHits, 0,
                                                                        sequentialPerfectShakeStrengths.Length - 1)]);
            }
            else
            {
                sequentialCenterHits = 0;
            }
        }

        private void OnKnifeHit(bool missed)
        {
            if(missed)
                sequentialCenterHits = 0;
        }

        private void OnGameOver()
        {
            sequentialCenterHits = 0;
        }

        private void OnLevelUp()
        {
            sequentialCenterHits = 0;
        }
    }
}
