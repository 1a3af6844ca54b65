/*
 * Runs enemy health and reactions. Trigger contacts with other enemies, or with spikes while
 * falling, become Hit calls that carry damage, a side and an attack name. Hit lowers health, marks
 * death at zero, stuns through AIBasicMove and knocks back through AIGetHit. Status runs each
 * frame: it mirrors the stun state, counts down the death and spike timers and tints the sprite.
 * All three sibling scripts must be on the same object.
 */
using UnityEngine;

namespace Assets {
    public class AIMain : MonoBehaviour {
        private AIGetHit hitScript;
        private AICrushCheck crushScript;
        private AIBasicMove moveScript;

        private int health;
        private float deadTime;

        private SpriteRenderer rend;
        private Color originalColor;
        private bool stunned;

        private bool fromRight;

        private DamageScript trigScript;

        private Rigidbody2D rb2d;

        public int startingHealth;
        public float fullDeadTime;

        public Color stunColor;
        public Color deadColor;

        public bool dead;

        private GameObject lastHitObj;
        private float hitObjTime;
        public float _hitObjCoolDown;


        void Start() {
            rb2d = GetComponent<Rigidbody2D>();
            trigScript = GetComponentInChildren<DamageScript>();
            rend = GetComponent<SpriteRenderer>();
            originalColor = rend.color;
            health = startingHealth;
            hitScript = GetComponent<AIGetHit>();
            crushScript = GetComponent<AICrushCheck>();
            moveScript = GetComponent<AIBasicMove>();
        }


        void Update() {
            Status();
        }

        void OnTriggerEnter2D(Collider2D other) {
            // After death and once deadTime has elapsed, any trigger except a weapon or web
            // crushes the corpse.
            if (other.tag != "Weapon" && other.tag != "Web" && dead && deadTime <= 0) {
                crushScript.GetCrushed();
            }

            if (other.tag == "EnemyTrigger") {
                // fromRight ends true when the other object is at or left of this one, so the
                // knockback x keeps its sign and pushes away from it.
                if (other.transform.position.x > transform.position.x) {
                    fromRight = false;
                } else {
                    fromRight = true;
                }

                // Requires AIBasicMove and AIMain on the other trigger's parents.
                bool theirStunned = other.GetComponentInParent<AIBasicMove>().stunned;
                bool theirDead = other.GetComponentInParent<AIMain>().dead;
                if (stunned) {
                    Hit(0, fromRight, "SmallBump");
                }

                // Example: neither stunned gives only the last branch's small bump. Running into a
                // stunned or dead enemy costs 1 health and sets stunned first, so the last branch
                // then skips.
                if (!stunned & theirStunned || !stunned & theirDead) {
                    stunned = true;
                    Hit(1, fromRight, "Bump");
                }

                if (!stunned & !theirStunned) {
                    Hit(0, fromRight, "SmallBump");
                }
            }

            // Spikes hurt only on downward velocity; lastHitObj stops the same spike hitting again
            // until _hitObjCoolDown expires.
            if (other.tag == "Spikes" && rb2d.velocity.y < 0 && other.gameObject != lastHitObj) {
                if (other.transform.position.x > transform.position.x) {
                    fromRight = false;
                } else {
                    fromRight = true;
                }

                stunned = true;
                lastHitObj = other.gameObject;
                hitObjTime = _hitObjCoolDown;
                Hit(1, fromRight, "SmallBump");
            }
        }


        void Status() {
            if (hitObjTime > 0) {
                hitObjTime -= Time.deltaTime;
            } else {
                hitObjTime = 0;
                lastHitObj = null; // Clear last hit object when cooldown expires
            }

            // Overwrites any stunned set in the trigger handler, so the stun state comes from
            // AIBasicMove.
            stunned = moveScript.stunned;

            if (dead && deadTime > 0) {
                deadTime -= Time.deltaTime;
            }

            if (deadTime <= 0) {
                deadTime = 0;
            }

            if (stunned) {
                rend.color = stunColor;
            }

            // Assigned after the stun tint, so the dead colour wins when both apply.
            if (dead) {
                rend.color = deadColor;
            }

            if (!stunned && !dead) {
                rend.color = originalColor;
            }
        }

        /// <summary>
        /// Example with startingHealth 2: the first damage gives health 1, which is below full, so
        /// it stuns; the next gives 0, which marks death; a further hit goes below 0 and crushes.
        /// Zero damage at full health only knocks back.
        /// </summary>
        public void Hit(int damage, bool right, string attack) {
            health -= damage;
            if (health < 0) {
                crushScript.GetCrushed();
            }

            if (health == 0) {
                dead = true;
                moveScript.Dead();
                deadTime = fullDeadTime;
            }

            if (health < startingHealth) {
                moveScript.Hit();
            }

            hitScript.GetHit(right, attack);
        }
    }
}
