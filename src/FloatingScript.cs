/*
 * Bobs a Rigidbody2D up and down by setting its vertical velocity each physics step and shifting
 * that speed by speedMod. The direction reverses once the speed passes the starting speed in
 * either sign.
 */
using UnityEngine;

namespace Assets
{
    public class FloatingScript : MonoBehaviour
    {

        public float speed;
        public float speedMod;
        float _speed;

        Rigidbody2D rb2d;

        // Use this for initialization
        void Start()
        {
            _speed = speed;
            rb2d = gameObject.GetComponent<Rigidbody2D>();
        }

        // Update is called once per frame
        void FixedUpdate()
        {
            rb2d.velocity = new Vector2(0, speed);
            speed -= speedMod;
            // For example, with speed 1 and speedMod 0.1, speed falls step by step to about -1.1,
            // the modifier flips, and speed then climbs back above 1.
            if (speed < -_speed || speed > _speed)
            {
                speedMod *= -1;
            }
        }
    }
}
