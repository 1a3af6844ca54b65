/*
 * Relays calls to the parent Controller. Attacking forwards directly, and AttackType stores the
 * attack name as given.
 */
using UnityEngine;

namespace Assets {
    public class ClubAnimScript : MonoBehaviour {
        private Controller playerScript;

        public string attack;

        void Start() {
            playerScript = GetComponentInParent<Controller>();
        }


        public void Attacking() {
            playerScript.Attacking();
        }

        public void AttackType(string type) {
            attack = type;
        }
    }
}
