/*
 * Pairs a target prefab with a 0–1 probability, both set in the Inspector and read-only from code.
 */
using System;
using UnityEngine;

namespace PeakyKnives {
    [Serializable]
    public class TargetConfig {
        [SerializeField] private GameObject prefabOfTarget;
        [SerializeField] [Range(0f, 1f)] private float probability;

        public GameObject PrefabOfTarget => prefabOfTarget;
        public float Probability => probability;
    }
}
