/*
 * Trigger collider on the player that forwards hits to the parent Controller. Spikes hurt only
 * when entered while falling. Enemy triggers hurt on every physics step of contact unless the
 * enemy is stunned or dead. Damage, knockback force and stun time are read from the touched
 * object's DamageScript.
 */
using UnityEngine;

namespace Assets
{
    public class PlayerCollisionCheck : MonoBehaviour
    {
        Controller mainScript;
        Rigidbody2D rb2d;

        // Use this for initialization
        void Start()
        {
            mainScript = GetComponentInParent<Controller>();
            rb2d = GetComponentInParent<Rigidbody2D>();
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            // Negative y velocity means moving down, so landing on spikes hurts, while rising into
            // them or standing still does not.
            if (other.tag == "Spikes" && rb2d.velocity.y < 0)
            {
                GameObject part = other.gameObject;
                DamageScript script = part.GetComponent<DamageScript>();
                mainScript.GetHit(script.damage, script.hitForce, script.stunTime, part.transform.position, part);
            }
        }

        private void OnTriggerStay2D(Collider2D other)
        {
            // OnTriggerStay2D repeats each physics step during overlap, so the hit is re-sent for
            // as long as the enemy stays in contact.
            if (other.tag == "EnemyTrigger" && !other.GetComponentInParent<AIBasicMove>().stunned && !other.GetComponentInParent<AIMain>().dead)
            {
                GameObject part = other.gameObject;
                DamageScript script = part.GetComponent<DamageScript>();
                mainScript.GetHit(script.damage, script.hitForce, script.stunTime, part.transform.position, part);
            }
        }
    }
}
