using UnityEngine;
using UnityEngine.SceneManagement;

namespace game
{
    /// <summary>
    /// Kept across scenes; moves between scenes, either at once or through "LoadingScene", whose
    /// CLoadingScene loads next_scene in the background and activates it when its bar is full.
    /// </summary>
    public class CSceneManager : MonoBehaviour
    {
        public static CSceneManager Instance { get; private set; }

        public string next_scene { get; private set; }

        AsyncOperation loading;

        void Awake()
        {
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// With useLoadingScreen the loading scene shows while scene_name loads; without it
        /// scene_name loads at once.
        /// </summary>
        public void moveToScene(string scene_name, bool useLoadingScreen = true)
        {
            next_scene = scene_name;
            Time.timeScale = 1;
            SceneManager.LoadScene(useLoadingScreen ? "LoadingScene" : scene_name);
        }

        /// <summary>
        /// Starts loading next_scene in the background; it stays hidden until ActivateScene.
        /// </summary>
        public void StartLoading()
        {
            loading = SceneManager.LoadSceneAsync(next_scene);
            loading.allowSceneActivation = false;
        }

        /// <summary>
        /// 0 to 1; a scene held back from activation stops at 0.9.
        /// </summary>
        public float getLoadProgress()
        {
            return loading.progress;
        }

        public void ActivateScene()
        {
            loading.allowSceneActivation = true;
        }
    }
}
