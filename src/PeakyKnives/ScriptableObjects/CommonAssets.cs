/*
 * Asset listing all targets and backgrounds; both getters pick uniformly with integer
 * Random.Range, whose upper bound is exclusive, so every entry can be chosen.
 */
using PeakyKnives.Objects;
using UnityEngine;

namespace PeakyKnives.ScriptableObjects
{
    [CreateAssetMenu(fileName = "CommonAssets", menuName = "PeakyKnives/Common Assets")]
    public class CommonAssets : ScriptableObject, ITargetSupply
    {
        [SerializeField] public Target[] allTargets;
        [SerializeField] public BackgroundConfig[] allBackgroundConfigs;

        public Target GetTarget() => allTargets[Random.Range(0, allTargets.Length)];

        public BackgroundConfig GetRandomBackgroundSprite() => allBackgroundConfigs[Random.Range(0, allBackgroundConfigs.Length)];
    }
}
