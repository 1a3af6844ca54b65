/*
 * Drives a patrolling walker. It starts facing a random way, then each frame tests two points
 * ahead with zero-distance box casts: one level with its body to find obstacles and one lower and
 * further out to find floor. When there is a wall ahead or no floor, it stops, waits _bumpWait
 * seconds, turns around and walks again. Hit() and Dead() freeze it. While stunned it damages one
 * web or dirt block it overlaps. GroundCheck starts the breaking of a cracked block underfoot.
 */
using UnityEngine;

namespace Assets {
    public class AIBasicMove : MonoBehaviour {
        /// <summary>
        /// colSize is set from this collider's radius and is the unit for every probe offset and
        /// box size below.
        /// </summary>
        private CircleCollider2D col;
        private float colSize;

        /// <summary>
        /// False while halted at an obstacle; stays false until bumpWait runs out and TurnAround
        /// sets it again.
        /// </summary>
        private bool moving = true;
        private float bumpWait;
        private Rigidbody2D rb2d;
        private bool facingRight = true;

        private bool forwardBump;
        private bool belowBump;
        private bool dead;

        public float speed;
        public float colDepth;

        public LayerMask mask;
        /// <summary>
        /// Seconds copied into bumpWait each time Look stops the walker.
        /// </summary>
        public float _bumpWait;

        /// <summary>
        /// Centres of the last forward and downward probes, rewritten on every probe call.
        /// </summary>
        public Vector2 floc;
        public Vector2 dloc;

        private float stunTime;
        /// <summary>
        /// Copied into stunTime by Hit(); stunned mirrors stunTime &gt; 0 and is read by AIMain
        /// each frame.
        /// </summary>
        public float _stunTime;
        public bool stunned;


        void Start() {
            // The integer Random.Range excludes its upper bound, so this yields 0 or 1: a half
            // chance of starting faced left, flipped through a negative x scale.
            if (Random.Range(0, 2) == 0) {
                 facingRight = false;
                 transform.localScale = new Vector3(-1, 1, 1);
            } else {
                 facingRight = true;
            }

            col = GetComponent<CircleCollider2D>();
            colSize = col.radius;

            rb2d = GetComponent<Rigidbody2D>();
        }


        void Update() {
            GroundCheck();

            // Movement decisions run only when stunTime is exactly 0, which the else branch below
            // forces once the countdown ends.
            if (!dead && stunTime == 0) {
                if (moving) {
                    Look();
                }
                
                // Wait runs after this check, so the turn comes on the frame after bumpWait is
                // clamped to 0.
                if (!moving && bumpWait == 0) {
                    TurnAround();
                }

                Wait();
            }

            // Counting down can overshoot below zero; the next frame clamps it, clears the stun
            // and re-arms damagedBlock so a later stun can damage a block again.
            if (stunTime > 0) {
                stunTime -= Time.deltaTime;
                stunned = true;
            } else {
                stunTime = 0;
                stunned = false;
                damagedBlock = false;
            }
        }

        void FixedUpdate() {
            if (!dead && stunTime == 0 && moving) {
                Move();
            }
        }


        /// <summary>
        /// Limits a stun to one Damage(1) call; reset in Update when the stun ends.
        /// </summary>
        private bool damagedBlock;
        /// <summary>
        /// Stay repeats the Enter logic so a block already overlapping when the stun begins still
        /// takes damage. The block script is looked up on the collider's parent.
        /// </summary>
        void OnTriggerStay2D(Collider2D other) {
            if (other.tag == "WebBlock" || other.tag == "Webbed") {
                if (stunned && !damagedBlock && other.transform.parent.TryGetComponent(out DirtBlockScript block)) {
                    block.Damage(1);
                    damagedBlock = true;
                }
            }
        }

        void OnTriggerEnter2D(Collider2D other) {
            if (other.tag == "WebBlock" || other.tag == "Webbed") {
                if (stunned && !damagedBlock && other.transform.parent.TryGetComponent(out DirtBlockScript block)) {
                    block.Damage(1);
                    damagedBlock = true;
                }
            }
        }


        void Wait() {
            if (bumpWait > 0) {
                bumpWait -= Time.deltaTime;
            } else {
                bumpWait = 0;
            }
        }

        /// <summary>
        /// Facing is kept in both the flag and the sign of the x scale; setting moving lets Look
        /// probe again next frame.
        /// </summary>
        void TurnAround() {
            if (facingRight) {
                transform.localScale = new Vector3(-1, 1, 1);
                facingRight = false;
            } else {
                transform.localScale = new Vector3(1, 1, 1);
                facingRight = true;
            }

            moving = true;
        }

        void Move() {
            Vector2 dir = Vector2.right;
            if (!facingRight) {
                dir = Vector2.left;
            }

            // Only x is replaced, so falling under gravity keeps its vertical speed.
            rb2d.velocity = new Vector2(dir.x * speed, rb2d.velocity.y);
        }

        void Look() {
            // Example: colSize 0.5 at x = 2 facing right gives a flat probe at x 2.75 and a floor
            // probe at x 3.25, one unit lower.
            float flatLoc = 0.0f;
            float downLoc = 0.0f;
            Vector2 dir = Vector2.zero;

            if (facingRight) {
                flatLoc = transform.position.x + (colSize * 1.5f);
                downLoc = transform.position.x + (colSize * 2.5f);
                dir = Vector2.right;
            } else {
                flatLoc = transform.position.x - (colSize * 1.5f);
                downLoc = transform.position.x - (colSize * 2.5f);
                dir = Vector2.left;
            }

            forwardBump = LookForwardFlat(flatLoc, dir);
            belowBump = LookForwardDown(downLoc);

            if (forwardBump || !belowBump) {
                bumpWait = _bumpWait;
                moving = false;
                // Velocity is zeroed here because FixedUpdate stops calling Move while not moving.
                rb2d.velocity = Vector2.zero;
            }
        }

        bool LookForwardFlat(float xLoc, Vector2 dir) {
            floc = new Vector2(xLoc, transform.position.y);
            Vector2 boxSize = new Vector2(colSize, colSize);

            // A zero-length cast acts as an overlap test of a colSize square; the returned hit
            // converts to true when it found a collider.
            return Physics2D.BoxCast(floc, boxSize, 0, dir, 0, mask);
        }

        bool LookForwardDown(float dxLoc) {
            dloc = new Vector2(dxLoc, transform.position.y - (colSize * 2));
            Vector2 boxSize = new Vector2(colSize, colSize);

            return Physics2D.BoxCast(dloc, boxSize, 0, Vector2.down, 0, mask);
        }

        void GroundCheck() {
            // A box colSize wide and 0.1 high, two radii below the centre.
            Vector2 groundPos = new Vector2(transform.position.x, transform.position.y - (colSize * 2));
            Vector2 dir = new Vector2(colSize, 0.1f);
            RaycastHit2D[] check = Physics2D.BoxCastAll(groundPos, dir, 0, Vector2.down, 0, mask);

            // Only the first hit is examined: the loop either returns or breaks after one element.
            for (int i = 0; i < check.Length; i++) {
                RaycastHit2D hit = check[i];
                GameObject tile = hit.collider.gameObject;
                if (tile.tag == "Level" && tile.TryGetComponent<DirtBlockScript>(out var block)) {
                    if (block.cracked && !block.breaking) {
                        block.StartBreaking();
                        return;
                    }
                }
                break;
            }
        }

        public void Hit() {
            // Update skips all movement decisions until this countdown reaches zero.
            stunTime = _stunTime;
            rb2d.velocity = Vector2.zero;
        }

        public void Dead() {
            // Nothing here clears dead, so the walker stays frozen.
            dead = true;
            rb2d.velocity = Vector2.zero;
        }
    }
}
