using UnityEngine;
using System;
using System.Collections;
using System.IO;

namespace game
{
    /// <summary>
    /// Small helpers shared by the game: people type tests, colours, sprites from files and
    /// coroutines that lerp a value over time.
    /// </summary>
    public static class CommonIncludes
    {
        /// <summary>
        /// Stands for "no position"; test it with float.IsNaN on x.
        /// </summary>
        public static readonly Vector3 NanVector3 = new Vector3(float.NaN, float.NaN, float.NaN);

        /// <summary>
        /// True when the worker shares a bit with the required type; E_TIME matches nobody.
        /// </summary>
        public static bool IncludePeopleType(E_PEOPLE_TYPE required, E_PEOPLE_TYPE actual)
        {
            return (required & actual) != 0;
        }

        /// <summary>
        /// Loads an image file into a new texture and sprite named after the file; a missing file
        /// gives null. The caller destroys the sprite when done with it.
        /// </summary>
        public static Sprite LoadNewSprite(string path)
        {
            if (!File.Exists(path))
                return null;
            Texture2D texture = new Texture2D(2, 2);
            ImageConversion.LoadImage(texture, File.ReadAllBytes(path));
            Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            sprite.name = Path.GetFileNameWithoutExtension(path);
            return sprite;
        }

        /// <summary>
        /// Turns a figure seen from the side toward a direction on screen: right and left turn it
        /// sideways, up turns its back to the viewer and down turns it to face the viewer.
        /// </summary>
        public static Quaternion DirectionByVector2(Vector2 direction)
        {
            return Quaternion.LookRotation(new Vector3(direction.x, 0, direction.y));
        }

        /// <summary>
        /// A colour from 0-255 channels, e.g. (255, 75, 75) is a light red.
        /// </summary>
        public static Color ConvertColor(int r, int g, int b, int a = 255)
        {
            return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
        }

        /// <summary>
        /// Lerps from one value to another over time seconds of real time, so it runs on while the
        /// game is paused, and ends on exactly the last value.
        /// </summary>
        public static IEnumerator universalTimeLerp(float from, float to, float time, Action<float> action)
        {
            for (float t = 0; t < time; t += Time.unscaledDeltaTime)
            {
                action(Mathf.Lerp(from, to, t / time));
                yield return null;
            }
            action(to);
        }

        /// <summary>
        /// Lerps over time seconds of game time, so it stops while the game is paused.
        /// </summary>
        public static IEnumerator universalLerp(float from, float to, float time, Action<float> action)
        {
            for (float t = 0; t < time; t += Time.deltaTime)
            {
                action(Mathf.Lerp(from, to, t / time));
                yield return null;
            }
            action(to);
        }

        public static IEnumerator universalLerp(Vector3 from, Vector3 to, float time, Action<Vector3> action)
        {
            for (float t = 0; t < time; t += Time.deltaTime)
            {
                action(Vector3.Lerp(from, to, t / time));
                yield return null;
            }
            action(to);
        }

        /// <summary>
        /// Goes from one value to the other in the first half of time and back in the second half.
        /// Runs once when once is set, otherwise repeats until stopped.
        /// </summary>
        public static IEnumerator universalPingPongLerp(float from, float to, float time, bool once, Action<float> action)
        {
            do
            {
                for (float t = 0; t < time; t += Time.deltaTime)
                {
                    action(Mathf.Lerp(from, to, Mathf.PingPong(t * 2 / time, 1)));
                    yield return null;
                }
                action(from);
            } while (!once);
        }

        public static IEnumerator doAfterSeconds(float seconds, Action action)
        {
            yield return new WaitForSeconds(seconds);
            action();
        }
    }
}
