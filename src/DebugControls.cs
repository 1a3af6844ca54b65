/*
 * Hides the cursor, applies the configured target frame rate, and reloads the active scene
 * whenever the Submit button is pressed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets
{
    public class DebugControls : MonoBehaviour
    {
        public int frameRate;
        string currentScene;
        private void Awake()
        {
            // The scene name is captured once in Awake, so Submit always restarts the scene that
            // was active at load.
            Scene currentScene = SceneManager.GetActiveScene();
            this.currentScene = currentScene.name;
            Cursor.visible = false;
            Application.targetFrameRate = frameRate;
        }
        // Update is called once per frame
        void Update()
        {
            GetInput();
        }

        private void GetInput()
        {
            if (Input.GetButtonDown("Submit"))
            {
                SceneManager.LoadScene(this.currentScene);
            }
        }
    }
}
