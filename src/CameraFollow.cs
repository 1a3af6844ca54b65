/*
 * Follows the object named "Player". Update builds a target at the player's position with the
 * camera's z, shifted down while the player looks down and clamped to minLoc/maxLoc. FixedUpdate
 * eases toward it with SmoothDamp. Setting dontFollow drops the player, so the target stops
 * updating, and places the camera at overView.
 */
using UnityEngine;

namespace Assets {
    public class CameraFollow : MonoBehaviour {
        private GameObject player;
        private float zDist;

        private Vector3 vel = Vector3.zero;
        private Vector3 target;

        private Controller playerScript;

        public float followTime;
        public float maxSpeed;

        public Vector2 minLoc;
        public Vector2 maxLoc;

        public float lookDownDist;

        public bool dontFollow;
        public Vector3 overView;


        void Start() {
            player = GameObject.Find("Player");
            playerScript = player.GetComponent<Controller>();
            zDist = transform.position.z;
        }


        void Update() {
            if (player != null) {
                target = player.transform.TransformPoint(new Vector3(0, 0, zDist));
                LookDown();

                // Example: with minLoc.x 0 and maxLoc.x 10, a player at x 12 leaves the camera
                // aiming at x 10.
                float targetClampedX = Mathf.Clamp(target.x, minLoc.x, maxLoc.x);
                float targetClampedY = Mathf.Clamp(target.y, minLoc.y, maxLoc.y);

                target = new Vector3(targetClampedX, targetClampedY, zDist);
            }
            
            if (dontFollow) {
                player = null;
                transform.position = overView;
            }
        }

        void FixedUpdate() {
            // vel is kept between calls because SmoothDamp reads and updates it to carry momentum.
            transform.position = Vector3.SmoothDamp(transform.position, target, ref vel, followTime, maxSpeed);
        }


        void LookDown() {
            if (playerScript.lookingDown) {
                target = player.transform.TransformPoint(new Vector3(0, -lookDownDist, zDist));
            }
        }
    }
}
