/*
 * Blows a set of 2D pieces apart. Init fills the rigidbody array, so it must run before Start; it
 * also stores the sorting order, scales the force and attaches a copy of an optional particle
 * effect to each piece. Start pushes every piece away from the centre, fades it, and destroys the
 * object once fade and particles are done.
 */
using DG.Tweening;
using UnityEngine;

namespace PeakyKnives.Objects {
    public class Exploder : MonoBehaviour {
        [SerializeField] private float force;
        private int sortingOrder;
        private const float FADE_DURATION = .2f;
        private const float FADE_DELAY = .5f;
        
        private Rigidbody2D[] rg2Ds;
        private float particleLifetime;

        private void Start() {
            var rends = GetComponentsInChildren<Renderer>();
            for (var i = 0; i < rg2Ds.Length; i++) {
                rg2Ds[i].AddForce((rg2Ds[i].transform.position - transform.position) * force, ForceMode2D.Impulse);

                rg2Ds[i].GetComponent<SpriteRenderer>().DOFade(0f, FADE_DURATION).SetDelay(FADE_DELAY);
            }

            for (var i = 0; i < rends.Length; i++) {
                rends[i].sortingOrder = sortingOrder - 1;
            }

            // 0.7 s covers the 0.5 s fade delay plus the 0.2 s fade; a longer particle lifetime
            // extends it.
            Destroy(gameObject, Mathf.Max(.7f, particleLifetime));
        }

        public void Init(int sortingOrder, float forceMultiplier, Color color, ParticleSystem particle = null) {
            this.sortingOrder = sortingOrder;
            force *= forceMultiplier;
            rg2Ds = GetComponentsInChildren<Rigidbody2D>();
            if (!particle) return;
            var main = particle.main;
            particleLifetime = main.startLifetime.constant + main.duration;
            for (var i = 0; i < rg2Ds.Length; i++) {
                Instantiate(particle, rg2Ds[i].transform).gameObject.SetActive(true);
            }
        }
    }
}
