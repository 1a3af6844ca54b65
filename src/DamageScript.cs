/*
 * Holds per-object hit values (damage, knockback force, stun time) that collision code reads when
 * the player touches this object.
 */
using UnityEngine;

namespace Assets
{
    public class DamageScript : MonoBehaviour
    {
        public int damage;
        public float hitForce;
        public float stunTime;
    }
}
