/*
 * Loads the main menu or gameplay scene asynchronously by name. Each load first raises
 * OnStartChangeScene and hides the UI of the scene being left. isGamePlaySceneLoaded is set when
 * the load is requested, before it completes. The callback overload runs its action once, on the
 * next sceneLoaded notification.
 */
using System;
using UnityEngine.SceneManagement;

    public static class SceneLoader
    {
        private const string MainMenuSceneName = "MainMenu";
        private const string GamePlaySceneName = "Gameplay";

        public static event Action OnStartChangeScene;

        /// <summary>
        /// True only after LoadGamePlayScene. The test-mode reload sets it to false even though it
        /// loads the gameplay scene.
        /// </summary>
        public static bool isGamePlaySceneLoaded;

        private static Action loadSceneCallback;

        public static void LoadMainMenuScene()
        {
            isGamePlaySceneLoaded = false;
            LoadScene(MainMenuSceneName);
        }

        public static void LoadMainMenuScene(Action callback)
        {
            loadSceneCallback = callback;
            // Removing before adding keeps a single subscription when the method is called again
            // before a load finishes. The newest callback replaces the previous one.
            SceneManager.sceneLoaded -= OnSceneLoaded;
            SceneManager.sceneLoaded += OnSceneLoaded;
            isGamePlaySceneLoaded = false;
            LoadScene(MainMenuSceneName);
        }

        public static void LoadGamePlayScene()
        {
            isGamePlaySceneLoaded = true;
            LoadScene(GamePlaySceneName);
        }
        
        public static void ReloadGamePlaySceneInTestMode()
        {
            isGamePlaySceneLoaded = false;
            LoadScene(GamePlaySceneName);
        }

        private static void LoadScene(string name)
        {
            OnStartChangeScene?.Invoke();
            DisableAllWindow();
            
            SceneManager.LoadSceneAsync(name);
        }

        private static void DisableAllWindow()
        {
            // Reads the scene that is still active, meaning the one being left, so only that
            // scene's UI manager is asked to hide.
            string levelName = SceneManager.GetActiveScene().name;

            if (levelName == MainMenuSceneName)
            {
                UIScreenManager.Instance.HideAll();
            }

            if (levelName == GamePlaySceneName)
            {
                GameplayUIManager.Inst.HideAllElements();
            }
        }

        public static bool IsMainMenuScene => SceneManager.GetActiveScene().name == MainMenuSceneName;
        public static bool IsGamePlayScene => SceneManager.GetActiveScene().name == GamePlaySceneName;

        /// <summary>
        /// Unsubscribes before invoking, so the callback runs once, on whichever scene load
        /// completes first.
        /// </summary>
        private static void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            loadSceneCallback?.Invoke();
        }
    }
