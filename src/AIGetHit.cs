/*
 * Applies knockback. An attack name is mapped to an inspector-set velocity, its x is mirrored when
 * the hit is not from the right, and the result replaces the rigidbody's velocity outright.
 */
using UnityEngine;

namespace Assets {
    public class AIGetHit : MonoBehaviour {
        private Rigidbody2D rb2d;

        public Vector2 side;
        public Vector2 up;
        public Vector2 down;
        public Vector2 weak;
        public Vector2 weakUp;
        public Vector2 strong;
        public Vector2 strongUp;
        public Vector2 bump;
        public Vector2 smallBump;


        void Start() {
            rb2d = GetComponent<Rigidbody2D>();
        }

        /// <summary>
        /// Example: "Side" with side = (3, 2) and right false gives (-3, 2). An unrecognised name
        /// leaves the zero vector, so the body simply stops.
        /// </summary>
        public void GetHit(bool right, string attackType) {
            Vector2 hitForce = Vector2.zero;

            switch (attackType) {
                case "Side":
                    hitForce = side;
                    break;
                case "Up":
                    hitForce = up;
                    break;
                case "Down":
                    hitForce = down;
                    break;
                case "Weak":
                    hitForce = weak;
                    break;
                case "WeakUp":
                    hitForce = weakUp;
                    break;
                case "Strong":
                    hitForce = strong;
                    break;
                case "StrongUp":
                    hitForce = strongUp;
                    break;
                case "Bump":
                    hitForce = bump;
                    break;
                case "SmallBump":
                    hitForce = smallBump;
                    break;
            }
            
            if (!right) {
                hitForce = new Vector2(hitForce.x * -1, hitForce.y);
            }

            rb2d.velocity = hitForce;
        }
    }
}
