/*
 * Loads a scene half a second after being asked, through Timer.StartRealtime. With no
 * SceneToRestart set, Start fills in the active scene so RestartScene reloads it. ChangeScene
 * stores a new name first, so later restarts load that scene too.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Fenrirex.Steredenn {
    public class MenuChangeSceneScript: MonoBehaviour {

        public string SceneToRestart = string.Empty;

        private void Start() {
            if(string.IsNullOrEmpty(SceneToRestart)) {
                SceneToRestart = SceneManager.GetActiveScene().name;
            }
        }

        public void ChangeScene(string scene) {
            SceneToRestart = scene;
            RestartScene();
        }

        public void RestartScene() {
            StartCoroutine(Timer.StartRealtime(.5f, () => {
                // Time.timeScale is global and survives a scene load, so it is reset here along
                // with unpausing the player; any IntroScript object found is destroyed before
                // loading.
                Time.timeScale = 1;

                PlayerScript player = FindObjectOfType<PlayerScript>();
                if(player != null) {
                    player.Unpause();
                }
                IntroScript intro = FindObjectOfType<IntroScript>();
                if(intro != null) {
                    Destroy(intro.gameObject);
                }

                Logger.Log("----------------------------------------------------------------------", "default");
                Logger.Log("LOADING LEVEL: " + SceneToRestart, "default");
                Logger.Log("----------------------------------------------------------------------", "default");

                SceneManager.LoadScene(SceneToRestart);
            }));
        }
    }
}
