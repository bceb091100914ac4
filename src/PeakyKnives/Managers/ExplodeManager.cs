/*
 * Replaces a target with its destroyed prefab at the target's position, parented to this manager,
 * and starts the Exploder on it. The heavy flag adds the shared coloured trail and a hit wave from
 * the EffectsManager found in Awake.
 */
using PeakyKnives.Objects;
using UnityEngine;

namespace PeakyKnives.Managers
{
    public class ExplodeManager : MonoBehaviour
    {
        private EffectsManager effectsManager = default;

        private void Awake()
        {
            effectsManager = FindObjectOfType<EffectsManager>();
        }

        public void Explode(Target target, bool heavyEffect, float forceMultiplier = 1f)
        {
            Exploder exploder = Instantiate(
                target.destroyedPrefab, target.transform.position, Quaternion.identity, transform)
                               .GetComponent<Exploder>();
            // The trail is passed only for heavy effects; otherwise Init receives null.
            exploder.Init(target.SortingOrder, forceMultiplier, target.color,
                          heavyEffect ? effectsManager.GetTrailParticleSystemForDestroyingTarget(target) : null);

            if (heavyEffect)
                effectsManager.SpawnHitWave(target.transform.position, target.color);
        }

    }
}
