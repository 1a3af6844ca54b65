/*
 * Links a web between two blocks. Setup saves each block's tag and retags it: Trap and Wall become
 * WebbedTrap, WebBlock becomes Webbed, and other tags stay unchanged. When either block is
 * destroyed, Update calls DestroyWeb, which restores the saved tags on any surviving block and
 * removes the web.
 */
using UnityEngine;

namespace Assets
{
    public class WebScript : MonoBehaviour
    {

        GameObject left, right;
        string leftTag, rightTag;
        /// <summary>
        /// Stays false until Setup runs, so a web whose ends were never assigned is not destroyed
        /// just because they are null.
        /// </summary>
        bool set;

        public void Setup(GameObject leftBlock, GameObject rightBlock)
        {
            set = true;
            left = leftBlock;
            right = rightBlock;
            leftTag = left.tag;
            rightTag = right.tag;
            if (left.tag == "Trap" || left.tag == "Wall")
            {
                left.tag = "WebbedTrap";
            }
            if (left.tag == "WebBlock")
            {
                left.tag = "Webbed";
            }
            if (right.tag == "Trap" || right.tag == "Wall")
            {
                right.tag = "WebbedTrap";
            }
            if (right.tag == "WebBlock")
            {
                right.tag = "Webbed";
            }
        }

        private void Update()
        {
            // Checked every frame; a destroyed block compares equal to null, which triggers the
            // teardown.
            if (left == null || right == null)
            {
                if (set)
                {
                    DestroyWeb();
                }
            }
        }
        /// <summary>
        /// Can also be called directly. Surviving ends get back the tags saved in Setup before the
        /// web object is destroyed.
        /// </summary>
        public void DestroyWeb()
        {
            if (left != null)
            {
                left.tag = leftTag;
            }
            if (right != null)
            {
                right.tag = rightTag;
            }
            Destroy(this.gameObject);
        }
    }
}
