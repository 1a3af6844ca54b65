/*
 * Weapon trigger that damages enemies it touches. Damage depends on the attack name read from the
 * parent ClubAnimScript: "Strong" and "StrongUp" use strongAttackDamage, and anything else uses
 * weakAttackDamage. The hit passes the player's facing and the attack name to the enemy's AIMain.
 * A "Down" attack that lands while the player is airborne bounces the player through HitBounce.
 */
using UnityEngine;

namespace Assets
{
    public class WeaponScript : MonoBehaviour
    {
        string attackType;
        ClubAnimScript parentScript;
        int damage;

        Controller playerScript;

        public int weakAttackDamage;
        public int strongAttackDamage;
        // Use this for initialization
        void Start()
        {
            parentScript = GetComponentInParent<ClubAnimScript>();
            playerScript = GetComponentInParent<Controller>();
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.tag == "Enemy")
            {
                // Read at contact time, so whichever attack is active when the trigger enters
                // decides the damage.
                attackType = parentScript.attack;
                if (attackType == "Strong" || attackType == "StrongUp")
                {
                    damage = strongAttackDamage;
                }
                else
                {
                    damage = weakAttackDamage;
                }
                other.GetComponent<AIMain>().Hit(damage, playerScript.facingRight, attackType);
                if (attackType == "Down")
                {
                    if (!playerScript.grounded)
                    {
                        playerScript.HitBounce();
                    }
                }
            }
        }
    }
}
