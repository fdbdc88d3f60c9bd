// Stand-in for the Unity engine (not Unity's code): time, input, log, application, screen, cursor,
// camera and scene management, written from the game's calls. The host sets input and drives time.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Time
    {
        static float levelLoad;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedUnscaledDeltaTime { get { return fixedDeltaTime; } }
        public static float timeSinceLevelLoad { get { return time - levelLoad; } }
        public static int frameCount { get; private set; }

        internal static void Advance(float dt) {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }
        internal static void LevelLoaded() { levelLoad = time; }
        internal static void Reset() { time = deltaTime = unscaledTime = unscaledDeltaTime = levelLoad = 0; timeScale = 1; }
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Delete, Insert, Home, End, PageUp, PageDown,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadEnter, KeypadPlus, KeypadMinus, Plus, Minus, UpArrow, DownArrow, RightArrow, LeftArrow,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, LeftShift, RightShift, LeftControl, RightControl,
        Mouse0, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; set; }
        public static bool anyKeyDown { get { return down.Count > 0; } }
        public static bool GetKey(KeyCode k) { return held.Contains(k); }
        public static bool GetKeyDown(KeyCode k) { return down.Contains(k); }
        public static bool GetKeyUp(KeyCode k) { return up.Contains(k); }
        public static bool GetMouseButton(int b) { return GetKey(KeyCode.Mouse0 + b); }
        public static bool GetMouseButtonUp(int b) { return GetKeyUp(KeyCode.Mouse0 + b); }

        /// <summary>Host: the key (or mouse button) goes down for the next frame and up the frame after.</summary>
        public static void Press(KeyCode k) { held.Add(k); down.Add(k); }
        internal static void EndFrame() {
            up.Clear();
            foreach (KeyCode k in down) { held.Remove(k); up.Add(k); }
            down.Clear();
        }
        internal static void Reset() { held.Clear(); down.Clear(); up.Clear(); }
    }

    public static class Debug
    {
        public static void Log(object message) { Engine.Log(message == null ? "Null" : message.ToString()); }
        /// <summary>
        /// The context is ignored here, while Unity uses it to link the message to an object in the
        /// editor.
        /// </summary>
        public static void Log(object message, Object context) { Log(message); }
        /// <summary>
        /// Warnings and errors go out as ordinary log text with a "Warning: " or "Error: " prefix,
        /// unlike Unity, which keeps the text and logs them at their own level.
        /// </summary>
        public static void LogWarning(object message) { Log("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Log("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Engine.LogException(exception); }
    }


    public static class Application
    {
        public static string productName { get; set; } = "Game";
        public static string companyName { get; set; } = "Company";
        public static bool runInBackground { get; set; }
        /// <summary>
        /// Always true here, while Unity gives false in edit mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static void Quit() { Engine.Quit(); }
    }

    public static class Screen
    {
        /// <summary>
        /// Settable here, while Unity's Screen.width and Screen.height are read-only.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public enum CursorMode { Auto, ForceSoftware }
    public static class Cursor
    {
        /// <summary>The texture last set; null is the system cursor.</summary>
        public static Texture2D current { get; private set; }
        public static bool visible { get; set; } = true;
        /// <summary>
        /// The hotspot and mode are ignored, while Unity uses the hotspot as the cursor's click
        /// point.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode mode) { current = texture; }
    }

    /// <summary>An orthographic camera: screen pixels map to world units by orthographicSize.</summary>
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public static Camera current { get; private set; }
        public static Camera main {
            get {
                foreach (Object o in Engine.SceneComponents(typeof(Camera), false))
                    if (((Camera)o).enabled && ((Camera)o).CompareTag("MainCamera")) return (Camera)o;
                return null;
            }
        }
        public static void SetupCurrent(Camera cam) { current = cam; }
        float UnitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }
        /// <summary>
        /// This and WorldToScreenPoint always map as an unrotated orthographic camera, ignoring the
        /// orthographic flag and the camera's rotation, where Unity uses the camera's projection
        /// and rotation.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p) {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p) {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static Scene GetActiveScene() { return new Scene { name = Engine.ActiveScene, buildIndex = Engine.BuildIndex(Engine.ActiveScene) }; }
        public static void LoadScene(string sceneName) { Engine.RequestLoad(sceneName); }
        /// <summary>
        /// The mode is ignored and every load replaces the scene, unlike Unity, where Additive
        /// keeps the scenes already loaded.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.RequestLoad(sceneName); }
        public static void LoadScene(int sceneBuildIndex) { Engine.RequestLoad(Engine.SceneAt(sceneBuildIndex)); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return Engine.RequestLoadAsync(sceneName); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Engine.RequestLoadAsync(sceneName); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return Engine.RequestLoadAsync(Engine.SceneAt(sceneBuildIndex)); }
        internal static void RaiseLoaded(Scene scene) {
            try { sceneLoaded?.Invoke(scene, LoadSceneMode.Single); } catch (Exception ex) { Engine.LogException(ex); }
        }
        internal static void ClearEvents() { sceneLoaded = null; }
    }
}
