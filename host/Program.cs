// The host: does the Unity player's part for the game's scripts. It registers a builder for each
// scene, runs frames of 1/30 s, takes typed commands from standard input and prints what a player
// would see. See README.md for the command language.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static class Program
    {
        public const float FrameTime = 1f / 30f;

        public static int Main(string[] args) {
            Engine.Log = Console.WriteLine;
            Start(args.Length > 0 ? args[0] : null);
            string line;
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null) {
                try { Run(line); } catch (Exception ex) { Console.WriteLine("! " + ex.Message); }
            }
            Application.Quit();
            return 0;
        }

        /// <summary>Starts at the first scene, or at another once the kept objects of the first exist.</summary>
        public static void Start(string scene) {
            Engine.Reset();
            Scenes.Register();
            Engine.LoadNow("LogoScene");
            Engine.Frame(FrameTime);
            if (scene == null || scene == "LogoScene") return;
            if (scene.StartsWith("level_")) game.GameController.Current_level_number = int.Parse(scene.Substring(6));
            Engine.LoadNow(scene);
        }

        public static void Wait(float seconds) {
            for (int i = 0, n = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime)); i < n && !Engine.QuitRequested; i++) Engine.Frame(FrameTime);
        }

        /// <summary>Runs one command line: wait, click, key, type, show, inspect, focus, quit.</summary>
        public static void Run(string line) {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return;
            string[] parts = line.Split(new[] { ' ' }, 2);
            string arg = parts.Length > 1 ? parts[1].Trim() : "";
            Console.WriteLine("> " + line);
            switch (parts[0]) {
                case "wait": Wait(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); break;
                case "click": Click(arg); break;
                case "hover": Hover(arg); Engine.Frame(FrameTime); break;
                case "key": Input.Press((KeyCode)Enum.Parse(typeof(KeyCode), arg, true)); Engine.Frame(FrameTime); break;
                case "type":
                    int split = arg.IndexOf(' ');
                    string path = split < 0 ? arg : arg.Substring(0, split);
                    Find(path).GetComponent<InputField>().TypeText(split < 0 ? "" : arg.Substring(split + 1));
                    Engine.Frame(FrameTime);
                    break;
                case "show": Console.Write(Show(arg)); break;
                case "inspect": Console.Write(Show(arg, true)); break;
                case "focus": Engine.Broadcast("OnApplicationFocus", true); Engine.Frame(FrameTime); break;
                case "quit": Application.Quit(); break;
                default: Console.WriteLine("! unknown command " + parts[0]); break;
            }
        }

        static GameObject Find(string path) {
            GameObject go = GameObject.Find(path);
            if (go == null) throw new ArgumentException("no active object " + path);
            return go;
        }

        static GameObject hovered, hoveredUi;

        /// <summary>Moves the mouse onto the object. The mouse messages (OnMouseExit for the object it leaves,
        /// OnMouseEnter and OnMouseOver) go to the collider under it, the object's own or its parent's, unless
        /// that collider is disabled; the pointer handlers go to the UI element itself, else to that collider.</summary>
        public static (GameObject mouse, GameObject pointer) Hover(string path) {
            GameObject go = Find(path), mouse = go;
            Camera cam = Camera.main;
            if (cam != null) Input.mousePosition = cam.WorldToScreenPoint(go.transform.position);
            for (Transform t = go.transform; t != null; t = t.parent)
                if (t.GetComponent<Collider2D>() != null || t.GetComponent<Collider>() != null) { mouse = t.gameObject; break; }
            if (mouse.GetComponents<Collider2D>().Length > 0 && mouse.GetComponents<Collider2D>().All(c => !c.enabled)) mouse = null;
            GameObject pointer = go.GetComponent<Graphic>() != null ? go : mouse;
            var data = new PointerEventData(EventSystem.current);
            if (hovered != mouse) {
                if (hovered) Each(hovered, b => Engine.Send(b, "OnMouseExit"));
                if (mouse) Each(mouse, b => Engine.Send(b, "OnMouseEnter"));
                hovered = mouse;
            }
            if (hoveredUi != pointer) {
                if (hoveredUi) Each(hoveredUi, b => (b as IPointerExitHandler)?.OnPointerExit(data));
                if (pointer) Each(pointer, b => (b as IPointerEnterHandler)?.OnPointerEnter(data));
                hoveredUi = pointer;
            }
            if (mouse) Each(mouse, b => Engine.Send(b, "OnMouseOver"));
            return (mouse, pointer);
        }

        static void Each(GameObject go, Action<MonoBehaviour> send) {
            foreach (MonoBehaviour b in go.GetComponents<MonoBehaviour>()) if (b) send(b);
        }

        /// <summary>A Toggle turns on; a Button's onClick; else the mouse moves onto the object and clicks:
        /// the mouse messages and pointer handlers.</summary>
        public static void Click(string path) {
            GameObject go = Find(path);
            Button button = go.GetComponent<Button>();
            Toggle toggle = go.GetComponent<Toggle>();
            if (toggle != null) {
                if (toggle.IsInteractable()) toggle.isOn = true;
            } else if (button != null) {
                if (button.IsInteractable() && button.enabled) button.onClick.Invoke();
                else Console.WriteLine("(" + path + " is not interactable)");
            } else {
                var (mouse, pointer) = Hover(path);
                if (!mouse && !pointer) Console.WriteLine("(" + path + " catches no click)");
                var data = new PointerEventData(EventSystem.current);
                if (mouse) Each(mouse, b => Engine.Send(b, "OnMouseDown"));
                if (pointer) Each(pointer, b => (b as IPointerDownHandler)?.OnPointerDown(data));
                if (mouse) Each(mouse, b => { Engine.Send(b, "OnMouseUp"); Engine.Send(b, "OnMouseUpAsButton"); });
                if (pointer) Each(pointer, b => { (b as IPointerUpHandler)?.OnPointerUp(data); (b as IPointerClickHandler)?.OnPointerClick(data); });
            }
            Engine.Frame(FrameTime);
        }

        /// <summary>The active scene's name, then the active objects under path with their visible state.</summary>
        public static string Show(string path, bool details = false) {
            var sb = new System.Text.StringBuilder("scene " + Engine.ActiveScene + "\n");
            var tops = path.Length > 0 ? new[] { Find(path) } : Engine.Roots.Where(g => g.activeInHierarchy).ToArray();
            foreach (GameObject g in tops) Describe(g, 0, sb, details);
            return sb.ToString();
        }

        static void Describe(GameObject g, int depth, System.Text.StringBuilder sb, bool details) {
            if (!g.activeInHierarchy) return;
            sb.Append(new string(' ', depth * 2)).Append(g.name);
            Text text = g.GetComponent<Text>();
            if (text != null && text.enabled) sb.Append(" text=\"").Append(text.text).Append('"');
            Image image = g.GetComponent<Image>();
            if (image != null && image.enabled && image.sprite != null) sb.Append(" sprite=").Append(image.sprite.name);
            if (image != null && image.enabled && image.fillAmount < 1) sb.Append(" fill=").Append(image.fillAmount.ToString("0.00"));
            InputField input = g.GetComponent<InputField>();
            if (input != null) sb.Append(" input=\"").Append(input.text).Append('"');
            Toggle toggle = g.GetComponent<Toggle>();
            if (toggle != null) sb.Append(toggle.isOn ? " [x]" : " [ ]");
            Slider slider = g.GetComponent<Slider>();
            if (slider != null) sb.Append(" value=").Append(slider.value.ToString("0.##"));
            Button button = g.GetComponent<Button>();
            if (button != null) sb.Append(button.IsInteractable() ? " (button)" : " (button, disabled)");
            if (details) sb.Append(Scenes.Details(g));   // inspect: the values decorations set (Decorations.cs)
            sb.Append('\n');
            foreach (Transform child in g.transform) Describe(child.gameObject, depth + 1, sb, details);
        }
    }
}
