/*
 * Destroys the object when it is squeezed. Each frame it tests pairs of contact filters on the
 * rigidbody: top and bottom crusher, bottom crusher with ground above, and top crusher with ground
 * below. Any matching pair plays the child particles and removes the object.
 */
using UnityEngine;

namespace Assets {
    public class AICrushCheck : MonoBehaviour {
        private Rigidbody2D rb2d;
        private ParticleScript part;

        public ContactFilter2D topCrushF;
        public ContactFilter2D bottomCrushF;

        public ContactFilter2D groundAbove;
        public ContactFilter2D groundBelow;

        void Start() {
            rb2d = GetComponent<Rigidbody2D>();
            part = GetComponentInChildren<ParticleScript>();
        }

        void Update() {
            Check();
        }

        void Check() {
            bool crush = false;
            if (rb2d.IsTouching(topCrushF) && rb2d.IsTouching(bottomCrushF)) {
                crush = true;
            }
            if (rb2d.IsTouching(bottomCrushF) && rb2d.IsTouching(groundAbove)) {
                crush = true;
            }
            if (rb2d.IsTouching(topCrushF) && rb2d.IsTouching(groundBelow)) {
                crush = true;
            }

            if (crush) {
                GetCrushed();
            }
        }

        /// <summary>
        /// Also called by AIMain. Particles are triggered first, while the child ParticleScript
        /// still exists.
        /// </summary>
        public void GetCrushed() {
            part.Activate();
            Destroy(this.gameObject);
        }
    }
}
