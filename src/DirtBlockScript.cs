/*
 * Tracks a block's health, tints its sprite by health level every frame, and destroys the block
 * when damage drops health to zero or when a started break timer runs out.
 */
using UnityEngine;

namespace Assets
{
    public class DirtBlockScript : MonoBehaviour
    {

        SpriteRenderer rend;
        public int health;
        /// <summary>
        /// Countdown set by StartBreaking. CheckHealth pins it to exactly 0, which lets the
        /// equality test with zero fire.
        /// </summary>
        float breakTime;
        public Color strongColor;
        public Color normalColor;
        public Color weakColor;
        public float _breakTime;
        public bool cracked;
        public bool breaking;

        void Start()
        {
            rend = GetComponent<SpriteRenderer>();
        }

        // Update is called once per frame
        void Update()
        {
            CheckHealth();
            SetColor();
        }

        public void SetHealth(int hp)
        {
            health = hp;
        }

        public void SetColor()
        {
            // Only health values 3, 2 and 1 have colors; any other value leaves the current color
            // as it is.
            if (health == 3)
            {
                if (rend.color != strongColor)
                {
                    rend.color = strongColor;
                }
            }
            if (health == 2)
            {
                if (rend.color != normalColor)
                {
                    rend.color = normalColor;
                }
            }
            if (health == 1)
            {
                if (rend.color != weakColor)
                {
                    rend.color = weakColor;
                }
            }
        }

        void CheckHealth()
        {
            // Once breakTime drops below zero, the else branch pins it to 0. For example, 0.01
            // minus a 0.02 frame gives -0.01, the next frame sets 0, and a breaking block is then
            // destroyed.
            if (breakTime > 0)
            {
                breakTime -= Time.deltaTime;
            }
            else
            {
                breakTime = 0;
            }
            if (breaking && breakTime == 0)
            {
                BreakBlock();
            }
        }

        public void Damage(int dam)
        {
            // Damage applies at once and does not depend on the break timer.
            health -= dam;
            if (health <= 0)
            {
                BreakBlock();
            }
            else
            {
                SetColor();
            }
        }

        void BreakBlock()
        {
            Destroy(this.gameObject);
        }

        public void StartBreaking()
        {
            breaking = true;
            breakTime = _breakTime;
        }

    }
}
