// Stand-in for the Unity engine (not Unity's code), written for this project from its scripts' calls:
// renderers and particle systems keep the values set on them. Nothing is drawn.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material shared;
        /// <summary>True once this renderer uses a material of its own (made by the material getter or set on it).</summary>
        [NonSerialized] bool ownMaterial;

        public bool enabled { get; set; } = true;

        /// <summary>The material used, without copying it.</summary>
        public Material sharedMaterial { get { return shared; } set { shared = value; ownMaterial = false; } }

        /// <summary>This renderer's own material: on first use the shared one is copied (a renderer without
        /// one gets a default material), so changes to it affect this renderer only.</summary>
        public Material material {
            get {
                if (!ownMaterial) {
                    shared = shared != null ? new Material(shared) { name = shared.name + " (Instance)" } : new Material(Shader.Find("Sprites/Default")) { name = "Default-Material (Instance)" };
                    ownMaterial = true;
                }
                return shared;
            }
            set { shared = value; ownMaterial = true; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
    }

    public class SkinnedMeshRenderer : Renderer { }

    /// <summary>Keeps whether it plays and its start colour; emits nothing.</summary>
    public class ParticleSystem : Component
    {
        Color startColor = Color.white;
        [NonSerialized] bool playing;

        public bool isPlaying { get { return playing; } }
        public void Play() { playing = true; }
        public void Stop() { playing = false; }
        public MainModule main { get { return new MainModule(this); } }

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public Color startColor { get { return system.startColor; } set { system.startColor = value; } }
        }
    }
}
