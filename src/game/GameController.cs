/*
 * Keeps one persistent controller that answers static queries about build modes, language and the
 * current level number, and sets the mouse cursor. OnAfterDeserialize claims the static Instance
 * for the first deserialized object; Awake then keeps that object across scene loads and destroys
 * any other. With no instance the mode flags read false, language reads "en" and the cursor calls
 * do nothing. setCursor switches between fixed textures or a press-following click cursor, and
 * setSystemCursor blocks it in favour of the system cursor.
 */
using UnityEngine;

namespace game {
    /// <summary>
    /// A marker attribute with no members, applied to build_type below.
    /// </summary>
    public class EnumFlagsAttribute : PropertyAttribute { }

    /// <summary>
    /// Контроллер, которые не выгружается с переходами по сценарию
    /// Обеспечивает типовое поведение для разных видов сборок,
    /// а также хранит номер текущего уровня
    /// </summary>
    public class GameController : MonoBehaviour, ISerializationCallbackReceiver {
        /// <summary>
        /// Assigned in OnAfterDeserialize rather than Awake, so it is already set when Awake
        /// decides which copy survives.
        /// </summary>
        static GameController Instance;

        [EnumFlags]
        [SerializeField]
        BUILDS_TYPE build_type;

        /// <summary>
        /// Every bit of mode must be set; with no instance every mode reads as off.
        /// </summary>
        static bool isTypeActiv(BUILDS_TYPE mode) {
            // e.g. passing two flags combined is true only when the serialized build_type contains
            // both.
            return Instance ? (Instance.build_type & mode) == mode : false;
        }

        public static bool isGamePlayCheats {
            get { return isTypeActiv(BUILDS_TYPE.CHEATS); }
        }
        
        public static bool isSurveyMessage {
            get { return isTypeActiv(BUILDS_TYPE.SURVEY); }
        }

        public static bool isCollectorMode {
            get { return isTypeActiv(BUILDS_TYPE.COLLECTION); }
        }

        public static bool isMapCheats {
            get { return isTypeActiv(BUILDS_TYPE.MAP_CHEATS); }
        }

        [SerializeField]
        /// texture of cursor default
        Texture2D game_cursor;

        [SerializeField]
        /// texture of hit cursor
        Texture2D hit_cursor;

        [SerializeField]
        /// texture of finger cursor
        Texture2D finger_cursor;

        [SerializeField]
        /// texture of build cursor
        Texture2D build_cursor;

        [SerializeField]
        /// texture of attack cursor
        Texture2D attack_cursor;

        [SerializeField]
        Texture2D heal_cursor;

        [SerializeField]
        Texture2D click_up_cursor;

        [SerializeField]
        Texture2D click_down_cursor;

        bool is_system_cursor;

        public static int Current_level_number {
            get;
            set;
        }

        [SerializeField]
        string LANGUAGE = "en";

        public static string language {
            get {
                // Falls back to "en" when no controller exists.
                return Instance ? Instance.LANGUAGE : "en";
            }
        }

        void Start() {
            // Resets the shared level number once, when the surviving controller starts.
            Current_level_number = 1; 
        }

        // Keep a single instance alive between scenes
        void Awake() {
            // An object that was not registered as Instance destroys itself, so copies placed in
            // later scenes are removed.
            if (Instance == this) {
                DontDestroyOnLoad(gameObject);
            } else {
                Destroy(gameObject);
            }
        }

        void OnEnable() {
            // Lets the player stop updating while the application is not focused, and starts each
            // enable with game cursors allowed.
            Application.runInBackground = false;
            is_system_cursor = false;
        }

        public static void setSystemCursor(bool isOn) {
            if (!Instance) return;
            // While on, setCursor returns at once, so game code cannot replace the system cursor.
            Instance.is_system_cursor = isOn;
            if (isOn) {
                // Stops the click animation, which would set its cursor again every frame. A null
                // texture restores the operating system cursor.
                Instance.StopAllCoroutines();
                Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
            } else {
                setCursor(CURSOR_TYPE.GAME_CURSOR);
            }
        }

        /// <summary>
        /// set cursor of the given type
        /// </summary>
        public static void setCursor(CURSOR_TYPE _type) {
            if(!Instance)
                return;
            if (Instance.is_system_cursor) return;
            // Stops any running click coroutine so it cannot overwrite the new texture next frame;
            // every fixed texture uses a top-left hotspot.
            Instance.StopAllCoroutines();
            switch (_type) {
                case CURSOR_TYPE.GAME_CURSOR:
                    Cursor.SetCursor(Instance.game_cursor, Vector2.zero, CursorMode.Auto);
                    break;
                case CURSOR_TYPE.ATTACK_CURSOR:
                    Cursor.SetCursor(Instance.attack_cursor, Vector2.zero, CursorMode.Auto);
                    break;
                case CURSOR_TYPE.BUILD_CURSOR:
                    Cursor.SetCursor(Instance.build_cursor, Vector2.zero, CursorMode.Auto);
                    break;
                case CURSOR_TYPE.FINGER_CURSOR:
                    Cursor.SetCursor(Instance.finger_cursor, Vector2.zero, CursorMode.Auto);
                    break;
                case CURSOR_TYPE.HEAL_CURSOR:
                    Cursor.SetCursor(Instance.heal_cursor, Vector2.zero, CursorMode.Auto);
                    break;
                case CURSOR_TYPE.HIT_CURSOR:
                    Cursor.SetCursor(Instance.hit_cursor, Vector2.zero, CursorMode.Auto);
                    break;
                case CURSOR_TYPE.CLICK_CURSOR:
                    // The click cursor is not a single texture; a coroutine updates it each frame
                    // until the next setCursor or setSystemCursor(true).
                    Instance.StartCoroutine(Instance.clickCorutine());
                    break;
            }
        }

        System.Collections.IEnumerator clickCorutine() {
            for (;;) {
                // Holding the left button shows the pressed texture, otherwise the released one.
                if (Input.GetMouseButton(0)) {
                    Cursor.SetCursor(Instance.click_down_cursor, Vector2.zero, CursorMode.Auto);
                } else {
                    Cursor.SetCursor(Instance.click_up_cursor, Vector2.zero, CursorMode.Auto);
                }
                yield return null;
            }
        }

        #region ISerializationCallbackReceiver implementation
        public void OnBeforeSerialize() {}

        /// <summary>
        /// Only the first object deserialized takes the singleton; later ones leave it unchanged.
        /// </summary>
        public void OnAfterDeserialize() {
            if (Instance == null) {
                Instance = this;
            }
        }

        #endregion
    }
}
