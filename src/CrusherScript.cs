/*
 * Moves one jaw of a paired crusher. Set caches the parent CrushParent and computes a stop height
 * near the midpoint between this jaw and otherCrusher. ActivateCrush drives the jaw toward the
 * middle until CheckPosition sees it pass the stop height, snaps it there and reports
 * DoneCrushing. DeActivateCrush drives it back past its starting height, snaps it and reports
 * DoneResetting. Set has to run before the first physics step, because FixedUpdate uses the body
 * it caches.
 */
using UnityEngine;

namespace Assets
{
    public class CrusherScript : MonoBehaviour
    {
        float crushSpeed;
        float uncrushSpeed;
        public bool top;
        public bool bottom;
        public GameObject otherCrusher;
        public float stopBuffer;
        bool activate;
        bool reset;
        CrushParent parentScript;
        float startingY;
        Vector2 stopPos;
        GameObject parentObj;
        Rigidbody2D rb2d;
        bool crushing;


        public void Set(GameObject obj)
        {
            parentObj = obj;
            parentScript = parentObj.GetComponent<CrushParent>();
            startingY = transform.position.y;
            rb2d = GetComponent<Rigidbody2D>();
            // With this jaw at y = 0, the other at 10 and stopBuffer 0.5, a bottom jaw stops at
            // 4.5 and the top jaw at 5.5, leaving a gap of 1.
            if (bottom)
                stopPos = new Vector2(transform.position.x, transform.position.y - stopBuffer + (otherCrusher.transform.position.y - transform.position.y) / 2.0f);
            if (top)
                stopPos = new Vector2(transform.position.x, otherCrusher.transform.position.y + stopBuffer + (transform.position.y - otherCrusher.transform.position.y) / 2.0f);
        }


        void Update()
        {
            CheckPosition();
        }


        void FixedUpdate()
        {
            // Velocity is zeroed on every step, so the jaw moves only while a flag is set.
            rb2d.velocity = Vector2.zero;
            if (activate)
                Crush();
            if (reset)
                UnCrush();
        }


        void CheckPosition()
        {
            if (bottom && transform.position.y > stopPos.y && activate)
            {
                StopCrushing();
            }
            if (top && transform.position.y < stopPos.y && activate)
            {
                StopCrushing();
            }
        }


        public void ActivateCrush(float speed)
        {
            crushSpeed = speed;
            activate = true;
            crushing = true;
        }


        public void DeActivateCrush(float speed)
        {
            uncrushSpeed = speed;
            reset = true;
        }


        void Crush()
        {
            if (bottom)
                rb2d.velocity = Vector2.up * crushSpeed;
            if (top)
                rb2d.velocity = Vector2.down * crushSpeed;
        }


        void StopCrushing()
        {
            transform.position = new Vector2(transform.position.x, stopPos.y);
            rb2d.velocity = Vector2.zero;
            activate = false;
            crushing = false;
            parentScript.DoneCrushing();
        }


        void UnCrush()
        {
            Vector2 dir = Vector2.zero;
            if (bottom)
                dir = Vector2.down;
            if (top)
                dir = Vector2.up;
            rb2d.velocity = dir * uncrushSpeed;
            // Overshooting the start snaps the jaw back to startingY and ends the reset.
            if ((bottom && transform.position.y < startingY) || (top && transform.position.y > startingY))
            {
                transform.position = new Vector2(transform.position.x, startingY);
                rb2d.velocity = Vector2.zero;
                reset = false;
                parentScript.DoneResetting();
            }
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            // Webs are destroyed only while the jaw is closing.
            if (other.tag == "Web" && crushing)
            {
                other.GetComponent<WebScript>().DestroyWeb();
            }
        }
    }
}
