// Decorations of the host's scenes (built in code in place of the scene files' objects): the main menu's
// background, blinking glow, layered window, emblem and idle heroine; the map's scroll helpers, fog, sea,
// mill, sheep and birds; a level's scarecrow and hen; and the model viewer scene "Helper3D". The menu,
// map and level builders call MenuDecorations, MapDecorations and LevelDecorations with one line each.
// Details is what the host's `inspect` adds to `show`: the values these set.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using game;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>A blank sprite of w x h pixels on a texture of its own (Blank is 4 x 4).</summary>
        static Sprite DecoArt(string name, int w, int h) {
            var s = Sprite.Create(new Texture2D(w, h) { name = name }, new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f));
            s.name = name;
            return s;
        }

        static SpriteRenderer DecoSprite(string name, Transform parent, Vector3 at, string sprite = null, Material material = null) {
            var go = Obj(name, parent);
            go.transform.localPosition = at;
            return Add<SpriteRenderer>(go, r => { r.sprite = Blank(sprite ?? name.ToLower()); r.sharedMaterial = material; });
        }

        static Material DecoMaterial(string name) { return new Material(Shader.Find("Sprites/Default")) { name = name }; }

        /// <summary>A walker's controller: Idle and Walk on the float "speed" (BaseAnimal sets it), with the
        /// orientation floats BaseAnimal sets only where the controller declares them.</summary>
        static AnimatorController DecoWalker(string name, bool oriented) {
            var c = new AnimatorController { name = name };
            c.AddLayer("Base Layer").AddParameter("speed", AnimatorControllerParameterType.Float);
            if (oriented) c.AddParameter("h_orientation", AnimatorControllerParameterType.Float).AddParameter("v_orientation", AnimatorControllerParameterType.Float);
            return c.AddState(0, "Idle", 1, true).AddState(0, "Walk", 0.5f, true)
                    .AddTransition(0, "Idle", "Walk", AnimatorCondition.Greater("speed", 0.01f))
                    .AddTransition(0, "Walk", "Idle", AnimatorCondition.Less("speed", 0.01f));
        }

        // ------------------------------------------------------------------ main menu
        /// <summary>The menu's background (BG turns on its 3D part, where a CBird_3D flies across the view, and a
        /// parallax layer the mouse moves), the title's glow (AlphaBlinker on a CanvasGroup), a window of layered
        /// pictures (ShiftController), the emblem between two buttons (MiddleImageAnimator) and the idle heroine
        /// (state machine behaviours).</summary>
        static void MenuDecorations(Transform canvas) {
            var bg = Add<BG>(Obj("BG")).transform;
            var bg3d = Obj("bg_3d", bg);
            Add<CBird_3D>(Obj("bird_3d", bg3d.transform));
            bg3d.SetActive(false);
            // The parallax clip does not play by itself: ParallaxController sets its time from the mouse.
            var parallax = DecoSprite("Parallax", bg, Vector3.zero, "menu_parallax").gameObject;
            Add<Animator>(parallax, a => {
                a.runtimeAnimatorController = new AnimatorController { name = "parallax" }.AddLayer("Base Layer").AddState(0, "Parallax", 1, false);
                a.speed = 0;
            });
            Add<ParallaxController>(parallax);

            var glow = Picture("Glow", canvas, "menu_glow").gameObject;
            Add<CanvasGroup>(glow);
            Add<AlphaBlinker>(glow, a => a.CycleTime = 2);

            var window = Picture("Window", canvas, "menu_window");
            window.rectTransform.sizeDelta = new Vector2(1024, 512);
            foreach (var layer in new[] { ("far", 512, 256, 0f), ("near", 1024, 512, 100f) }) {
                Image image = Picture(layer.Item1, window.transform);
                image.sprite = DecoArt("menu_" + layer.Item1, layer.Item2, layer.Item3);
                image.rectTransform.anchoredPosition = new Vector2(layer.Item4, 0);
            }
            Add<ShiftController>(window.gameObject);

            // The emblem: its middle image turns and tints toward the button pressed; its two children look at the buttons.
            var emblem = Obj("Emblem").transform;
            emblem.position = new Vector3(0, 3);
            var middle = DecoSprite("Middle", emblem, Vector3.zero, "menu_middle", DecoMaterial("middle_image")).gameObject;
            DecoSprite("left", middle.transform, new Vector3(-0.5f, 0), "menu_middle_left");
            DecoSprite("right", middle.transform, new Vector3(0.5f, 0), "menu_middle_right");
            var animator = Add<MiddleImageAnimator>(middle, m => Set(m, "RotationSpeed", 1f));
            foreach (var side in new[] { ("Button<", -3f, 0), ("Button|", 3f, 2) }) {
                Button b = Button(side.Item1, emblem, animator, "SetFirstState", side.Item3);
                b.onClick.AddPersistentListener(animator, "SetSecondState", side.Item3);
                b.transform.localPosition = new Vector3(side.Item2, 0);
            }

            var heroine = DecoSprite("Heroine", null, new Vector3(-6, -3), "menu_heroine").gameObject;
            Add<Animator>(heroine, a => a.runtimeAnimatorController = DecoHeroineAnimator());
        }

        /// <summary>Layer 0: the idle blend tree, started at a random point (RandomStart), its blend "floatIndex" moved
        /// to a randomly drawn pose every few loops (RandomBlendTreeChager). Layer 1: gestures: a start that draws
        /// a speed (StartRandomSetting) and asks for transition 1, then each time a gesture ends RandomNextAnimation
        /// draws the next one by "transitionIndex"; fainting gives the heroine her fainted avatar (ChangeAvatar).</summary>
        static AnimatorController DecoHeroineAnimator() {
            var c = new AnimatorController { name = "heroine" };
            c.AddLayer("Base Layer").AddLayer("Gestures")
             .AddParameter("floatIndex", AnimatorControllerParameterType.Float)
             .AddParameter("speed", AnimatorControllerParameterType.Float, 1)
             .AddParameter("transitionIndex", AnimatorControllerParameterType.Int);
            c.AddState(0, "Idle", 2, true, () => new RandomStart(), () => new RandomBlendTreeChager { probabilities = { 1, 2, 1 }, changeTime = 1 });
            c.AddState(1, "Start", 0.5f, true, () => new StartRandomSetting())
             .AddState(1, "Choose", 0.1f, false, () => new RandomNextAnimation { probabilities = { 2, 1, 1 } })
             .AddState(1, "Look", 1, false).AddState(1, "Wave", 1, false)
             .AddState(1, "Faint", 1.5f, false, () => new ChangeAvatar { avatar_death = new Avatar { name = "heroine_fainted" } })
             .AddTransition(1, "Start", "Choose", AnimatorCondition.Equal("transitionIndex", 1));
            string[] gestures = { "Look", "Wave", "Faint" };
            for (int i = 0; i < gestures.Length; i++)
                c.AddTransition(1, "Choose", gestures[i], AnimatorCondition.Equal("transitionIndex", i + 1))
                 .AddExitTransition(1, gestures[i], "Choose", 1);
            return c;
        }

        // ------------------------------------------------------------------ map
        /// <summary>The map's scroll view scrolls faster by wheel (ScrollViewSettings) and while the mouse rests on an
        /// edge zone (MoveImage); a click mark (CDisappear). Over the map: fog on the closed lands (Darknes), the
        /// sea (BGWaterAnimator), a mill (Rotetor) whose plate shows on hover and stays level (LookAtMainCamera),
        /// a lighthouse (AlphaBlinker), a sheep (BaseAnimal) and birds loaded from a prefab (PrefabLoader, BaseBird).</summary>
        static void MapDecorations(Transform canvas) {
            var view = canvas.Find("Map").gameObject;
            Add<ScrollViewSettings>(view);
            var move = Add<MoveImage>(view);
            foreach (var edge in new[] { ("ScrollLeft", "LeftMove", -900f), ("ScrollRight", "RightMove", 900f) }) {
                var zone = Picture(edge.Item1, canvas, "map_scroll_edge");
                zone.rectTransform.anchoredPosition = new Vector2(edge.Item3, 0);
                Add<EventTrigger>(zone.gameObject, t => {
                    t.triggers.Add(MapTrigger(EventTriggerType.PointerEnter, move, edge.Item2));
                    t.triggers.Add(MapTrigger(EventTriggerType.PointerExit, move, "StopMove"));
                });
            }
            // A mark unseen until a click shows it there (CDisappear.Show).
            var mark = Picture("ClickMark", canvas, "map_click_mark");
            mark.color = new Color(1, 1, 1, 0);
            Add<CDisappear>(mark.gameObject, d => d.image = mark);

            var world = Obj("MapWorld").transform;
            // Fog: a sprite cut to its collider's outline; its renderer is off in the scene so the lands show in the editor.
            Sprite fog = DecoArt("fog", 512, 288);
            var outlines = new[] {
                ("Fog_west", new Vector3(-5, -2), new[] { new Vector2(-2, -1), new Vector2(-2, 1), new Vector2(-1, 1), new Vector2(-1, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(2, 1), new Vector2(2, -1) }),
                ("Fog_east", new Vector3(5, -2), new[] { new Vector2(-2, -1.2f), new Vector2(2, -1.2f), new Vector2(0, 1.4f) }),
            };
            foreach (var o in outlines) {
                SpriteRenderer r = DecoSprite(o.Item1, world, o.Item2, null, DecoMaterial("fog"));
                r.sprite = fog;
                r.enabled = false;
                var poly = Add<PolygonCollider2D>(r.gameObject, p => p.points = o.Item3);
                Add<Darknes>(r.gameObject, d => { d.spriteRenderer = r; d.polygonCollider = poly; });
            }

            Add<BGWaterAnimator>(DecoSprite("Sea", world, new Vector3(0, -4), "map_sea", DecoMaterial("water")).gameObject,
                w => w.AnimationTextures = Enumerable.Range(0, 4).Select(i => (Texture)new Texture2D(4, 4) { name = "water_" + i }).ToArray());
            // A pond whose frames were never set: its animator removes itself.
            Add<BGWaterAnimator>(DecoSprite("Pond", world, new Vector3(2, 3), "map_pond", DecoMaterial("water")).gameObject, w => w.AnimationTextures = new Texture[0]);

            var mill = DecoSprite("Mill", world, new Vector3(-4, 2), "map_mill").gameObject;
            var blades = DecoSprite("blades", mill.transform, new Vector3(0, 0.5f), "map_mill_blades").gameObject;
            Add<Rotetor>(blades, r => r.speed = 45);
            var plate = DecoSprite("plate", blades.transform, new Vector3(0, -0.8f), "map_mill_plate").gameObject;
            Add<LookAtMainCamera>(plate);
            Add<BoxCollider2D>(mill);
            Add<EventTrigger>(mill, t => {
                t.triggers.Add(MapTrigger(EventTriggerType.PointerEnter, plate, "SetActive", true));
                t.triggers.Add(MapTrigger(EventTriggerType.PointerExit, plate, "SetActive", false));
            });

            var lighthouse = DecoSprite("Lighthouse", world, new Vector3(7, 1), "map_lighthouse");
            Add<AlphaBlinker>(DecoSprite("light", lighthouse.transform, new Vector3(0, 1), "map_light").gameObject, a => a.randomStartAlpha = true);

            var sheep = DecoSprite("Sheep", world, new Vector3(3, -1), "map_sheep").gameObject;
            Add<Animator>(sheep, a => a.runtimeAnimatorController = DecoWalker("sheep", false));
            Add<BaseAnimal>(sheep, b => { b.width = 2; b.height = 1; });

            Engine.BuildingAsset = true;
            var flock = Obj("Flock");
            for (int i = 0; i < 2; i++) {
                var bird = DecoSprite("bird" + i, flock.transform, Vector3.zero, "map_bird").gameObject;
                Add<Animator>(bird, a => a.runtimeAnimatorController = DecoWalker("bird", true));
                Add<BaseBird>(bird, b => b.speed = 3);
            }
            Engine.BuildingAsset = false;
            Add<PrefabLoader>(Obj("Sky", world), p => Set(p, "Preafab", flock.transform));
            // A loader whose prefab field points at itself loads nothing.
            var clouds = Obj("Clouds", world);
            Add<PrefabLoader>(clouds, p => Set(p, "Preafab", clouds.transform));
        }

        // ------------------------------------------------------------------ level
        /// <summary>A level's decorations under parent (the level's World): a scarecrow that flashes red twice when
        /// clicked (HitImage.RednessTimes, its hit_material tinted gray as the asset is) and a hen walking about
        /// (BaseAnimal).</summary>
        public static void LevelDecorations(Transform parent) {
            var scarecrow = Obj("Scarecrow", parent);
            scarecrow.transform.position = new Vector3(-1.5f, -1);
            Material hit = DecoMaterial("hit_material");
            hit.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0.5f));
            HitImage image = Add<HitImage>(DecoSprite("image", scarecrow.transform, Vector3.zero, "scarecrow", hit).gameObject);
            Add<BoxCollider2D>(scarecrow, c => c.size = new Vector2(0.4f, 0.6f));
            Add<EventTrigger>(scarecrow, t => t.triggers.Add(MapTrigger(EventTriggerType.PointerClick, image, "RednessTimes", 2)));

            var hen = DecoSprite("Hen", parent, new Vector3(0.5f, -1), "hen").gameObject;
            Add<Animator>(hen, a => a.runtimeAnimatorController = DecoWalker("hen", true));
            Add<BaseAnimal>(hen, b => { b.width = 1; b.height = 0.5f; });
        }

        // ------------------------------------------------------------------ Helper3D
        /// <summary>The model viewer: "3D" holds the models (the first shown, the others inactive: showModel
        /// hides only the current one), the Dropdown picks one, the arrow keys turn it, "UsingTextures" lists its textures,
        /// which reload from assets/textures/ when their files change (house.png ships; the others keep theirs).</summary>
        [Scene("Helper3D")]
        static void Helper3DScene() {
            Camera();
            var models = Obj("3D").transform;
            var house = DecoModel(models, "house", "house", "glass");
            house.transform.Find("part1").GetComponent<Renderer>().sharedMaterial.mainTexture = null;   // its windows are plain: no texture
            DecoModel(models, "tower", "stone", "house").SetActive(false);   // its roof uses the house's material
            DecoModel(models, "boat", "boat").SetActive(false);
            Transform canvas = Canvas();
            Add<Helper3D>(canvas.gameObject);
            var dropdown = Add<Dropdown>(Obj("Dropdown", canvas, true));
            dropdown.captionText = Label("Label", dropdown.transform);
            Label("Text", Obj("UsingTextures", canvas, true).transform);
        }

        static GameObject DecoModel(Transform parent, string name, params string[] materials) {
            var go = Obj(name, parent);
            for (int i = 0; i < materials.Length; i++) {
                var m = new Material(Shader.Find("Standard")) { name = materials[i], mainTexture = new Texture2D(4, 4) { name = materials[i] } };
                Add<SkinnedMeshRenderer>(Obj(i == 0 ? "body" : "part" + i, go.transform), r => r.sharedMaterial = m);
            }
            return go;
        }

        // ------------------------------------------------------------------ inspect
        /// <summary>What `inspect` adds to an object's line: local position and rotation, sprite renderer (sprite, its
        /// triangles if cut to a shape, off), colour if not white, canvas-group alpha, the values set on its
        /// material, scroll velocity and sensitivity, animator states (normalized time), parameters and avatar.
        /// Material values and state names are read from the stand-in's records.</summary>
        public static string Details(GameObject g) {
            var sb = new StringBuilder();
            Transform t = g.transform;
            sb.Append(" pos=").Append(DecoValue(t.localPosition));
            if (t.localRotation != Quaternion.identity) sb.Append(" rot=").Append(DecoValue(t.localEulerAngles));
            var sr = g.GetComponent<SpriteRenderer>();
            if (sr != null) sb.Append(" sr=").Append(!sr.sprite ? "none" : sr.sprite.name.Length > 0 ? sr.sprite.name : "(unnamed)")
                              .Append(sr.sprite && sr.sprite.triangles.Length != 6 ? "/" + sr.sprite.triangles.Length / 3 + " triangles" : "").Append(sr.enabled ? "" : " (off)");
            Graphic graphic = g.GetComponent<Graphic>();
            Color? color = sr != null ? sr.color : graphic != null ? graphic.color : (Color?)null;
            if (color.HasValue && color.Value != Color.white) sb.Append(" color=").Append(DecoValue(color.Value));
            var group = g.GetComponent<CanvasGroup>();
            if (group != null) sb.Append(" alpha=").Append(DecoValue(group.alpha));
            Material m = g.GetComponent<Renderer>() != null ? g.GetComponent<Renderer>().sharedMaterial : graphic != null ? graphic.material : null;
            var values = m != null ? (IDictionary<int, object>)Get(m, "values") : null;
            if (values != null && values.Count > 0) {
                var ids = (Dictionary<string, int>)typeof(Shader).GetField("ids", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
                sb.Append(" mat=").Append(m.name).Append(" {").Append(string.Join(" ", values.OrderBy(v => v.Key).Select(v => ids.First(p => p.Value == v.Key).Key + "=" + DecoValue(v.Value)))).Append('}');
            }
            var scroll = g.GetComponent<ScrollRect>();
            if (scroll != null) sb.Append(" velocity=").Append(DecoValue(scroll.velocity)).Append(" sensitivity=").Append(DecoValue(scroll.scrollSensitivity));
            var animator = g.GetComponent<Animator>();
            if (animator != null && animator.runtimeAnimatorController is AnimatorController controller) {
                var layers = (IList)Get(controller, "layers");
                for (int i = 0; i < animator.layerCount; i++) {
                    AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(i);
                    string state = ((IEnumerable)Get(layers[i], "states")).Cast<object>().Select(s => (string)Get(s, "name")).FirstOrDefault(info.IsName);
                    sb.Append(i == 0 ? " anim=" : ",").Append(state).Append('@').Append(DecoValue(info.normalizedTime));
                }
                sb.Append(" {").Append(string.Join(" ", animator.parameters.Select(p => p.name + "=" + DecoValue(p.type == AnimatorControllerParameterType.Float ? animator.GetFloat(p.name) : p.type == AnimatorControllerParameterType.Int ? animator.GetInteger(p.name) : animator.GetBool(p.name) ? 1 : 0)))).Append('}');
                if (animator.avatar) sb.Append(" avatar=").Append(animator.avatar.name);
            }
            return sb.ToString();
        }

        static string DecoValue(object v) {
            CultureInfo c = CultureInfo.InvariantCulture;
            switch (v) {
                case float f: return f.ToString("0.###", c);
                case Vector2 p: return string.Format(c, "({0:0.###}, {1:0.###})", p.x, p.y);
                case Vector3 p: return string.Format(c, "({0:0.###}, {1:0.###}, {2:0.###})", p.x, p.y, p.z);
                case Color k: return string.Format(c, "rgba({0:0.##}, {1:0.##}, {2:0.##}, {3:0.##})", k.r, k.g, k.b, k.a);
                case Texture x: return x.name + "(" + x.width + "x" + x.height + ")";
                default: return v == null ? "null" : v.ToString();
            }
        }
    }
}
