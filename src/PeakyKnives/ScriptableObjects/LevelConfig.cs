/*
 * Level settings asset: background, score and timer rules each Incremental or Fixed, hit time
 * bonuses from 0 to 1, and weighted target choices, all hidden from the default inspector.
 */
using PeakyKnives.Objects;
using UnityEngine;

namespace PeakyKnives.ScriptableObjects
{
    [CreateAssetMenu(fileName = "LevelConfig", menuName = "PeakyKnives/Level Config")]
    public class LevelConfig : ScriptableObject
    {
        public enum ValueType
        {
            Incremental,
            Fixed
        }

        [SerializeField, HideInInspector] public BackgroundConfig backgroundConfig;

        [HideInInspector] public ValueType scoreType;
        [HideInInspector] public int scoreToPass;
        [HideInInspector] public int incrementalScore;

        [HideInInspector] public ValueType timerType;
        [HideInInspector] public float time;
        [HideInInspector] public float incrementalTime;
        [HideInInspector, Range(0f, 1f)] public float timeBonusForHit;
        [HideInInspector, Range(0f, 1f)] public float timeBonusForPerfectHit;
        [HideInInspector] public bool spawnTemporaryTargets;

        [HideInInspector] public TargetConfig[] targets;

        public Target GetTarget()
        {
            if (targets.Length == 0)
            {
                return null;
            }

            // Cumulative pick: weights 0.2, 0.5, 0.3 and a pick of 0.6 give running sums 0.2 then
            // 0.7, so the second target wins; if the weights never pass the pick, the first target
            // is returned.
            var currSum = 0f;
            var pick = Random.value;
            for (var t = 0; t < targets.Length; t++)
            {
                currSum += targets[t].Probability;
                if (pick < currSum) return targets[t].PrefabOfTarget.GetComponent<Target>();
            }

            return targets[0].PrefabOfTarget.GetComponent<Target>();
        }

        public BackgroundConfig GetBackground()
        {
            // Returns null when no background is assigned.
            if (backgroundConfig)
                return backgroundConfig;
            else
                return null;
        }
    }
}
