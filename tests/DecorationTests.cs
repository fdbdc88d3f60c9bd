// The model viewer and a worker's animation events through the host; and the rules decorations rest on:
// Interpolation's path through its points, Darknes' triangulation of its collider's outline, AutoSortedList's order.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class DecorationTests
    {
        [Fact]
        public void Helper3D_TheDropdownPicksAModel_ArrowsTurnIt_ItsTexturesComeFromTheFiles() {
            string output = Play.Run(@"
wait 0.1
show Canvas/UsingTextures
click Canvas/Dropdown
click Canvas/Dropdown/Dropdown List/Item 1: tower
key LeftArrow
key LeftArrow
key LeftArrow
key RightArrow
show Canvas
inspect 3D", "Helper3D");
            Assert.Contains("UsingTextures\n  Text text=\"house\n\"", output);                  // the windows' material has no texture
            Assert.Contains("Label text=\"tower\"\n  UsingTextures\n    Text text=\"stone\n\"", output);
            string models = output.Substring(output.IndexOf("> inspect 3D"));
            Assert.DoesNotContain("house pos", models);                                          // the previous model is hidden
            Assert.DoesNotContain("boat pos", models);                                           // the others start hidden
            Assert.Contains("tower pos=(0, 0, 0) rot=(0, 2.667, 0)", models);                   // 3 left, 1 right, 40°/s at 1/30 s
            Assert.Contains("part1 pos=(0, 0, 0) mat=house (Instance) {_MainTex=house(16x16)}", models);   // assets/textures/house.png
            Assert.Contains("mat=stone (Instance) {_MainTex=stone(4x4)}", models);              // no file: kept
        }

        [Fact]
        public void Worker_BackHome_ItsWorkAnimationEndsThroughAnimationEnd_AndItsToolIsPutAway() {
            string[] shows = Play.Shows(Play.Run(@"
wait 0.1
click LevelController/start_panel/Play
click LevelController/dialog_panel/next
click LevelController/dialog_panel/next
click World/Bush
wait 3
inspect Worker(Clone)/image
wait 4
inspect Worker(Clone)/image", "level_1"));
            Assert.Contains(",Gather@", shows[1]);
            Assert.Contains("tool_gather", shows[1]);
            Assert.Matches(@",InHome@[\d.]+,None@.*FinishAnimation=0", shows[2]);
            Assert.DoesNotContain("tool_gather", shows[2]);
        }

        [Fact]
        public void Interpolation_PassesThroughEachPointInOrderAtAboutItsSpeed_ARejectedPathStopsTheRunningOne() {
            Engine.Reset();
            var path = new GameObject("bird").AddComponent<Interpolation>();
            Vector3[] dots = { new Vector3(0, 0), new Vector3(3, 4), new Vector3(6, 0) };
            Assert.True(path.StartInterpolating(dots, new[] { 10f, 10f }));
            var seen = new List<Vector3> { path.CurentPosition };
            for (int i = 0; i < 300 && path.isActiv; i++) { Engine.Frame(1 / 30f); seen.Add(path.CurentPosition); }
            Assert.False(path.isActiv);
            Assert.Equal(dots[0], seen[0]);
            int middle = seen.IndexOf(dots[1]);
            Assert.True(middle > 0 && seen.IndexOf(dots[2]) > middle);
            Assert.Equal(dots[2], seen.Last());
            for (int i = 1; i < seen.Count; i++) {
                Assert.True(seen[i].x >= seen[i - 1].x && seen[i].y <= 4.0001f);                 // forward, not above the middle point
                // At the ends the derivative is 0 and the first step is taken from the curve's coefficients.
                Assert.True(i == 1 || (seen[i] - seen[i - 1]).magnitude <= 10 / 30f * 1.2f);
            }

            Assert.True(path.StartInterpolating(dots, new[] { 10f, 10f }));
            Assert.False(path.StartInterpolating(dots, new[] { 10f }));                         // a speed per segment is needed
            Assert.False(path.isActiv);
        }

        [Fact]
        public void Darknes_CutsAClockwiseConcaveOutlineIntoCounterClockwiseTrianglesCoveringIt() {
            var outlines = new[] {
                // A U, clockwise, of area 4 x 2 - 2 x 1 = 6.
                (new[] { new Vector2(-2, -1), new Vector2(-2, 1), new Vector2(-1, 1), new Vector2(-1, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(2, 1), new Vector2(2, -1) }, 6f),
                // A square with a notch from its right side, counter-clockwise, of area 4 - 1.5: the notch's inner
                // point lies in the triangle at the first point, whose edge from the last point is vertical.
                (new[] { new Vector2(0, -1), new Vector2(2, -1), new Vector2(0.5f, -0.2f), new Vector2(2, 1), new Vector2(0, 1) }, 2.5f),
            };
            foreach (var (points, expected) in outlines) {
                Engine.Reset();
                var go = new GameObject("fog");
                go.SetActive(false);
                var renderer = go.AddComponent<SpriteRenderer>();
                renderer.sprite = Sprite.Create(new Texture2D(512, 288), new Rect(0, 0, 512, 288), new Vector2(0.5f, 0.5f));
                var outline = go.AddComponent<PolygonCollider2D>();
                outline.points = points;
                var fog = go.AddComponent<Darknes>();
                fog.spriteRenderer = renderer;
                fog.polygonCollider = outline;
                go.SetActive(true);
                Engine.Frame(1 / 30f);

                Sprite cut = renderer.sprite;
                Vector2[] v = cut.vertices;
                ushort[] t = cut.triangles;
                Assert.Equal((points.Length - 2) * 3, t.Length);
                float total = 0;
                for (int i = 0; i < t.Length; i += 3) {
                    Vector2 a = v[t[i + 1]] - v[t[i]], b = v[t[i + 2]] - v[t[i]];
                    float area = (a.x * b.y - a.y * b.x) / 2;
                    Assert.True(area > 0);
                    total += area;
                }
                Assert.Equal(expected, total, 3);
            }
        }

        [Fact]
        public void AutoSortedList_KeepsItsOrderAsItemsAreAdded() {
            var numbers = new AutoSortedList<int>((x, y) => x.CompareTo(y));
            foreach (int n in new[] { 5, 1, 4, 1, 3 }) numbers.Add(n);
            Assert.Equal(new[] { 1, 1, 3, 4, 5 }, numbers);
            var longestFirst = new AutoSortedList<string>((x, y) => y.Length.CompareTo(x.Length));
            foreach (string s in new[] { "bb", "a", "dddd", "ccc" }) longestFirst.Add(s);
            Assert.Equal(new[] { "dddd", "ccc", "bb", "a" }, longestFirst);
        }
    }
}
