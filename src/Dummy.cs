/*
 * On start, connects a preassigned CrushParent to its top and bottom halves by calling its Set
 * method.
 */
using UnityEngine;

namespace Assets
{
    public class Dummy : MonoBehaviour {

        private CrushParent script;
        public GameObject obj;
        public GameObject top, bottom;
        // Use this for initialization
        void Start () {
            script = obj.GetComponent<CrushParent>();
            script.Set(top, bottom);
        }
    }
}
