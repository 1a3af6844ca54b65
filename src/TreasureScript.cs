/*
 * On Absorb, hides the treasure and stops its child particles, detaching them so they can fade out
 * on their own. The particles are destroyed after one second and the treasure after 1.5 seconds.
 */
using UnityEngine;

namespace Assets
{
    public class TreasureScript : MonoBehaviour
    {

        public int value;
        ParticleSystem particles;
        // Use this for initialization
        void Start()
        {
            particles = GetComponentInChildren<ParticleSystem>();
        }

        public void Absorb()
        {
            particles.Stop();
            particles.transform.SetParent(null);
            this.gameObject.SetActive(false);
            Destroy(this.gameObject, 1.5f);
            Destroy(particles.gameObject, 1);
        }
    }
}
