/*
 * Holds inspector flags and a linked crusher object, with no behaviour.
 */
using UnityEngine;

namespace Assets {
    public class CanTrap : MonoBehaviour {
        public bool spikeTrap;
        public bool crusherTrap;
        public bool wall;
        public bool enemy;
        public bool grub;

        public GameObject otherCrusher;
    }
}
