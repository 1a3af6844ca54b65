/*
 * Runs a pair of crusher halves through a repeating cycle: wait, close, hold closed, then reopen.
 * Set must be called first. It parents both halves here, points each CrusherScript at the other,
 * and seeds the timers and a random start delay. Update dispatches on the phase string. StartCrush
 * and UnCrush tell both halves to move and then set phase to null, which leaves Update idle until
 * a half calls DoneCrushing or DoneResetting to resume the cycle.
 */
using UnityEngine;

namespace Assets
{
    public class CrushParent : MonoBehaviour
    {

        public float _inactiveTime;
        public float crushSpeed;
        public float uncrushSpeed;
        public float _activeWaitTime;
        /// <summary>
        /// Working countdowns; each is reset from its public underscore value after it runs out, so
        /// every cycle waits the same configured time.
        /// </summary>
        float activeWaitTime;
        float inactiveTime;
        /// <summary>
        /// A null phase means the halves are still moving; no switch case matches it, so Update
        /// does nothing until a Done callback sets a new phase.
        /// </summary>
        string phase;

        private GameObject topObj, bottomObj;
        private CrusherScript topScript, bottomScript;
        private float randomWaitTime;

        public void Set(GameObject top, GameObject bottom)
        {
            topObj = top;
            topObj.transform.SetParent(this.transform);
            topScript = topObj.GetComponentInChildren<CrusherScript>();
            bottomObj = bottom;
            bottomObj.transform.SetParent(this.transform);
            bottomScript = bottomObj.GetComponentInChildren<CrusherScript>();
            topScript.otherCrusher = bottomScript.gameObject;
            bottomScript.otherCrusher = topScript.gameObject;
            phase = "Inactive";
            inactiveTime = _inactiveTime;
            activeWaitTime = _activeWaitTime;
            topScript.Set(this.gameObject);
            bottomScript.Set(this.gameObject);
            // The random start delay of 0 to 1 second is spent only in the first Inactive phase;
            // it stays at or below zero afterwards.
            randomWaitTime = Random.Range(0.0f, 1.0f);
            // Adds a random bonus of 0 to 1 to the crush speed, e.g. a configured 2 becomes
            // something between 2 and 3.
            float crushMod = Random.Range(0.0f, 1.0f);
            crushSpeed += crushMod;
        }

        // Update is called once per frame
        void Update()
        {
            switch (phase)
            {
                case "Inactive":
                    Inactive();
                    break;
                case "StartCrush":
                    StartCrush();
                    break;
                case "ActivePause":
                    ActivePause();
                    break;
                case "UnCrush":
                    UnCrush();
                    break;
            }
        }

        private void Inactive()
        {
            randomWaitTime -= Time.deltaTime;
            // The main inactive countdown only starts once the random delay has run out.
            if (randomWaitTime <= 0)
            {
                inactiveTime -= Time.deltaTime;
            }
            if (inactiveTime <= 0)
            {
                phase = "StartCrush";
                inactiveTime = _inactiveTime;
            }
        }

        private void StartCrush()
        {
            topScript.ActivateCrush(crushSpeed);
            bottomScript.ActivateCrush(crushSpeed);
            phase = null;
        }

        public void DoneCrushing()
        {
            // Advances only while waiting on the halves. If both halves report, the first call
            // moves the phase on, and later calls are ignored because phase is no longer null.
            if (phase == null)
            {
                phase = "ActivePause";
            }
        }

        public void DoneResetting()
        {
            if (phase == null)
            {
                phase = "Inactive";
            }
        }

        private void ActivePause()
        {
            activeWaitTime -= Time.deltaTime;
            if (activeWaitTime <= 0)
            {
                phase = "UnCrush";
                activeWaitTime = _activeWaitTime;
            }
        }

        private void UnCrush()
        {
            topScript.DeActivateCrush(uncrushSpeed);
            bottomScript.DeActivateCrush(uncrushSpeed);
            phase = null;
        }
    }
}
