/*
 * Plays the particle effect, detaches it from its parent so it outlives the parent, and destroys
 * it three seconds later.
 */
using UnityEngine;

namespace Assets
{
    public class ParticleScript : MonoBehaviour
    {

        ParticleSystem part;

        // Use this for initialization
        void Start()
        {
            part = GetComponent<ParticleSystem>();
        }

        public void Activate()
        {
            part.Play();
            this.transform.SetParent(null);
            Destroy(this.gameObject, 3f);

        }
    }
}
