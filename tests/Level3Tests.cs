// Jobs of the third play level ("level_3") through the host: crafting, the investigation, the inventory and
// the special objects; and the rules they rest on: a craft refused without its resources, the stones
// puzzle solved only with every stone in place, each time it opens.
using System;
using System.Collections.Generic;
using System.Reflection;
using game;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Facts that script level_3 through Play.Run and check the echoed output. The later Facts
    /// build objects in-process, either by loading the level through Play.InProcess or from bare
    /// GameObjects after Engine.Reset.
    /// </summary>
    public class Level3Tests
    {
        /// <summary>
        /// Unlike level_2's, this passes no dialog: only a wait and the Play button.
        /// </summary>
        const string Begin = "wait 0.1\nclick LevelController/start_panel/Play\n";

        /// <summary>
        /// Returns where the text sits in the output, failing with "missing:" and the text when it
        /// is absent. Comparing two such positions shows which came first, e.g. a build finishing
        /// after the echo of a panel's close command.
        /// </summary>
        static int At(string output, string text) {
            int i = output.IndexOf(text);
            Assert.True(i >= 0, "missing: " + text);
            return i;
        }

        [Fact]
        public void Crafting_TheWorkshopOpensIt_ThePanelHoldsTime_ACraftPaysAndGivesTheItem_OneShortOfItsNeedIsRefused() {
            // The workshop and a quarry trip make the craft panel usable. The lantern is 5 short
            // of its second need, so it is refused and spends nothing. The amulet is crafted from
            // one crystal and five of a second need, while the open panel holds the granary's
            // build.
            string output = Play.Run(Begin + @"
click World/Workshop
click World/Quarry
wait 3
click World/Granary
click LevelController/craft_button
show LevelController/craft_panel
click LevelController/craft_panel/buttons_holder/craft_button_lantern
wait 2
click LevelController/craft_panel/buttons_holder/craft_button_amulet
show LevelController/craft_panel/buttons_holder/craft_button_amulet
click LevelController/craft_panel/close
wait 1
show LevelController", "level_3");
            string[] shows = Play.Shows(output);
            // The lantern shows 10/10 and 0/5, so meeting one need in full is not enough to enable
            // it.
            Assert.Contains("craft_button_lantern sprite=button (button, disabled)\n      Text text=\"Craft\"\n      image sprite=lantern\n      name text=\"Lantern\"", shows[1]);
            Assert.Contains("count0 text=\"10/10\"\n      count1 text=\"0/5\"", shows[1]);
            Assert.Contains("craft_button_amulet sprite=button (button)", shows[1]);
            Assert.Contains("count0 text=\"1/1\"\n      count1 text=\"5/5\"", shows[1]);
            Assert.Contains("(LevelController/craft_panel/buttons_holder/craft_button_lantern is not interactable)", output);
            // After the amulet, the single crystal is spent (0/1) and the button turns disabled.
            Assert.Contains("(button, disabled)", shows[2]);                                          // no crystal left
            Assert.Contains("count0 text=\"0/1\"", shows[2]);
            // The granary finishes only after the close echo, although 2 s passed with the panel
            // open, so the open panel held the level's time.
            Assert.True(At(output, "\"Granary\" has fineshed stage \"build\"") > At(output, "> click LevelController/craft_panel/close"));
            Assert.Contains("income_text(Clone) text=\"+1\"\n      icon sprite=amulet", shows[3]);
            Assert.Contains("wood text=\"20\"", shows[3]);                                            // the lantern took nothing
            Assert.Contains("gold text=\"15\"", shows[3]);
            // The amulet goal gets its check, and the amulet fills inventory slot 1 with a count
            // of 1.
            Assert.Contains("goal1 text=\"    Craft an amulet\"\n      check", shows[3]);
            Assert.Contains("slot1 sprite=slot\n      icon sprite=amulet\n      count text=\"1\"", shows[3]);
        }

        [Fact]
        public void Investigation_ShowsWhatItNeeds_OpensOnceTheCrystalsAreFound_HoldsTime_InvestigatePaysAndGrants() {
            // One quarry trip yields one of the two crystals the old map needs, so Investigate is
            // disabled and a click on the panel closes it. The second crystal reopens the panel by
            // itself. Investigate then pays and shows the map's text.
            string output = Play.Run(Begin + @"
click World/Quarry
wait 2.5
click LevelController/quest
show LevelController/investigation_panel
click LevelController/investigation_panel/Investigate
click LevelController/investigation_panel
show LevelController
click World/Quarry
wait 1.5
click World/Farm
click LevelController/farm_choice/food
wait 1
show LevelController/investigation_panel
wait 2
click LevelController/investigation_panel/Investigate
show LevelController/investigation_panel
click LevelController/investigation_panel/close
wait 2
show LevelController/resources", "level_3");
            string[] shows = Play.Shows(output);
            Assert.Contains("Name text=\"The old map\"", shows[1]);
            // Crystals read 1/2 while gold is already 5/5, so the crystal alone keeps Investigate
            // disabled.
            Assert.Contains("ResNameAndCount text=\"Crystals: 1/2\"\n  item0 sprite=crystal\n  item1 sprite=crystal\n  base0 sprite=gold_res\n  base0_count text=\"5/5\"", shows[1]);
            Assert.Contains("Investigate sprite=button (button, disabled)", shows[1]);
            Assert.Contains("(LevelController/investigation_panel/Investigate is not interactable)", output);
            Assert.DoesNotContain("\n  investigation_panel", shows[2]);                                 // a click on it closed it
            // While the panel is shut, the quest button keeps showing the crystal count 1/2.
            Assert.Contains("quest sprite=quest (button)\n    icon sprite=crystal\n      count text=\"1/2\"", shows[2]);
            Assert.Contains("ResNameAndCount text=\"Crystals: 2/2\"", shows[3]);                       // it opened by itself
            Assert.Contains("Investigate sprite=button (button)\n", shows[3]);
            Assert.Contains("IncomText text=\"An old map\"\n  FinalText text=\"The map shows the way to the altar.\"", shows[4]);
            Assert.DoesNotContain("Investigate", shows[4]);
            // The farm's harvest ends only after the close echo, so the 2 s with the panel open
            // did not count.
            Assert.True(At(output, "fineshed stage \"harvest\"") > At(output, "> click LevelController/investigation_panel/close"));
            Assert.Contains("food text=\"40\"", shows[5]);
            Assert.Contains("gold text=\"15\"", shows[5]);
        }

        [Fact]
        public void Inventory_ItemsFillSlotsWithCounts_ASlotShowsItsBubble_ItemGoalsCount() {
            // Two quarry trips stack crystals in slot 1 as count 2. Spending them on Investigate
            // hands the slot to the old map. The map's goal is then checked while the amulet's is
            // not.
            string output = Play.Run(Begin + @"
click World/Quarry
wait 2.5
hover LevelController/inventory/slot1
wait 0.1
show LevelController/bubble/Title
click World/Quarry
wait 2.5
show LevelController/inventory
click LevelController/investigation_panel/Investigate
show LevelController/inventory
show LevelController/objectives", "level_3");
            string[] shows = Play.Shows(output);
            // Hovering the slot after the first trip shows the item's name in the bubble.
            Assert.Contains("Title text=\"Magic crystal\"", shows[1]);
            Assert.Contains("inventory\n  slot1 sprite=slot\n    icon sprite=crystal\n    count text=\"2\"\n    flash\n  frame", shows[2]);
            Assert.Contains("inventory\n  slot1 sprite=slot\n    icon sprite=old_map\n    count text=\"1\"\n    flash\n  frame", shows[3]);   // the spent crystals freed it
            Assert.Contains("goal2 text=\"    Find the old map\"\n    check", shows[4]);
            Assert.DoesNotContain("goal1 text=\"    Craft an amulet\"\n    check", shows[4]);
        }

        [Fact]
        public void BuildingResource_ThePileGrowsEachGenerateTimeUpToItsCap_AWorkerTakesFive() {
            // The sawmill's bubble gives its cost and its step of 3. Before the sawmill is built
            // the pile takes no click. Once working, the pile grows 3, 6 and so on up to its cap
            // of 10, a worker carries 5 of it away, and wood shows the net change.
            string output = Play.Run(Begin + @"
hover World/Sawmill
wait 0.1
show LevelController/bubble
click World/Sawmill/Pile
click World/Sawmill
wait 3.05
show World/Sawmill
wait 1
show World/Sawmill/Pile/Canvas
wait 2
show World/Sawmill
click World/Sawmill/Pile
wait 2
show World/Sawmill/Pile/Canvas
wait 1.3
show LevelController/resources", "level_3");
            string[] shows = Play.Shows(output);
            Assert.Contains("Title text=\"Sawmill\"\n  NeedRow\n    label text=\"Need\"\n    icon0 sprite=wood_res\n    count0 text=\"10\"\n  AfterRow\n    label text=\"After\"\n    icon0 sprite=wood_res\n    count0 text=\"3\"", shows[1]);
            Assert.Contains("(World/Sawmill/Pile catches no click)", output);                       // empty: hidden
            Assert.DoesNotContain("zzz", shows[2]);
            Assert.Contains("count text=\"3\"", shows[2]);
            Assert.Contains("count text=\"6\"", shows[3]);
            Assert.Contains("  zzz\n  Pile", shows[4]);                                             // full: 10, not 12
            Assert.Contains("count text=\"10\"", shows[4]);
            // After the pile click and 2 s, 10 - 5 leaves 5 in the pile.
            Assert.Contains("count text=\"5\"", shows[5]);
            Assert.Contains("wood text=\"35\"", shows[6]);                                           // 40 - 10 + 5
        }
        [Fact]
        public void Farm_ItsButtonsChooseTheCropAndTheWorker_TheGranaryAddsHalfAndTwoToFood() {
            // Hovering the farm shows food 10 or gold 3 as its income. Choosing gold sends the
            // druid. After the granary is built, the food income reads 10+7 and a harvest follows.
            string output = Play.Run(Begin + @"
hover World/Farm
wait 0.1
show LevelController/bubble/IncomeRow
click World/Farm
show LevelController/farm_choice
click LevelController/farm_choice/gold
click World/Granary
wait 3
show LevelController/resources
click World/Farm
click LevelController/farm_choice/food
wait 0.1
show LevelController/bubble/IncomeRow
wait 3
show LevelController/resources", "level_3");
            string[] shows = Play.Shows(output);
            // The income row lists food 10 and gold 3, with " /" after the first count.
            Assert.Contains("icon0 sprite=food_res\n  count0 text=\"10 /\"\n  icon1 sprite=gold_res\n  count1 text=\"3\"", shows[1]);
            Assert.Contains("food sprite=button (button)\n    Text text=\"food\"\n    icon sprite=food_res\n  gold sprite=button (button)\n    Text text=\"gold\"\n    icon sprite=gold_res", shows[2]);
            Assert.Contains("startMoving Druid", output);                                             // gold is the druid's
            Assert.Contains("gold text=\"23\"", shows[3]);
            Assert.Contains("count0 text=\"10+7 /\"", shows[4]);                                     // 10 * 150% + 2
            Assert.Contains("food text=\"47\"", shows[5]);
        }

        [Fact]
        public void Shrine_ItsRingShowsEachBlessingsCostAndIncomeOnHover_AChosenOneIsPaidAndUsedUp() {
            // The shrine opens a ring with bonus, speed and an option made from a prefab. Hovering
            // a choice fills the need and incom rows. The bonus is paid and finishes
            // "magic_bonus", after which its button is disabled and the wood option shows 10+1.
            string output = Play.Run(Begin + @"
click World/Shrine
show LevelController/shrine_ring
hover LevelController/shrine_ring/speed
show LevelController/shrine_ring/res
hover LevelController/shrine_ring/option(Clone)
show LevelController/shrine_ring/res
click LevelController/shrine_ring/bonus
show LevelController/resources
wait 4
click World/Shrine
hover LevelController/shrine_ring/option(Clone)
show LevelController/shrine_ring", "level_3");
            string[] shows = Play.Shows(output);
            Assert.Contains("bonus sprite=ring_button (button)\n    icon sprite=magic_bonus\n      fx sprite=ring_fx\n  speed sprite=ring_button (button)\n    icon sprite=magic_speed", shows[1]);
            Assert.Contains("option(Clone) sprite=ring_button (button)\n    icon sprite=magic_wood", shows[1]);   // made from the prefab
            // The speed blessing's income is a line of text, not a resource icon and count.
            Assert.Contains("need\n    icon0 sprite=food_res\n    count0 text=\"10\"\n    count1 text=\"\"\n  incom\n    count0 text=\"Faster workers\"", shows[2]);
            Assert.Contains("need\n    icon0 sprite=food_res\n    count0 text=\"5\"\n    count1 text=\"\"\n  incom\n    icon0 sprite=wood_res\n    count0 text=\"10\"\n", shows[3]);
            Assert.Contains("gold text=\"15\"", shows[4]);
            Assert.Contains("fineshed stage \"magic_bonus\"", output);
            Assert.Contains("bonus sprite=ring_button (button, disabled)\n    icon sprite=magic_bonus\n  speed", shows[5]);
            Assert.Contains("icon0 sprite=wood_res\n      count0 text=\"10+1\"", shows[5]);              // one more of every resource
        }

        [Fact]
        public void Mine_DeepeningItMakesItsShaftYieldMoreForFood_RepeatsCountDown() {
            // The mine's bubble shows iron 5 now and 10 after deepening. Once "deepen" finishes,
            // the shaft asks 5 food for 10 iron with 9 repeats left, and one shaft trip lowers
            // that to 8.
            string output = Play.Run(Begin + @"
hover World/Mine
wait 0.1
show LevelController/bubble
click World/Mine
wait 4
click World/Mine
wait 4
hover World/Mine/Shaft
wait 0.1
show LevelController/bubble
click World/Mine/Shaft
wait 4.5
hover World/Farm
hover World/Mine/Shaft
wait 0.1
show LevelController/bubble/LeftRow
show LevelController/resources", "level_3");
            string[] shows = Play.Shows(output);
            Assert.Contains("NowRow\n    label text=\"Now\"\n    icon0 sprite=iron_res\n    count0 text=\"5\"\n  AfterRow\n    label text=\"After\"\n    icon0 sprite=iron_res\n    count0 text=\"10\"", shows[1]);
            Assert.Contains("fineshed stage \"deepen\"", output);
            Assert.Contains("Title text=\"Shaft\"\n  NeedRow\n    label text=\"Need\"\n    icon0 sprite=food_res\n    count0 text=\"5\"\n  IncomeRow\n    label text=\"Income\"\n    icon0 sprite=iron_res\n    count0 text=\"10\"\n  LeftRow\n    label text=\"Left\"\n    count text=\"9\"", shows[2]);
            // After one shaft trip, the 9 repeats left are down to 8.
            Assert.Contains("count text=\"8\"", shows[3]);
            Assert.Contains("food text=\"25\"\n    icon sprite=food_res\n  wood text=\"30\"\n    icon sprite=wood_res\n  iron text=\"10\"\n    icon sprite=iron_res\n  gold text=\"15\"", shows[4]);
        }

        [Fact]
        public void Smithy_StaffedItSendsIronCarriersToItsYard_AndTurnsEachDeliveryIntoHalfAsMuchAgain() {
            // The first staff click asks for a worker and shows a marker, which is gone once he
            // works. A shaft trip's iron then goes through the smithy's yard, is unloaded and
            // comes out half as much again. The last staff click releases the worker.
            string output = Play.Run(Begin + @"
click World/Smithy/Canvas/staff_button
wait 3
click World/Smithy/Canvas/staff_button
show World/Smithy/Canvas/staff_button
wait 2
show World/Smithy/Canvas/staff_button
click World/Mine/Shaft
wait 4.2
show World/Smithy
wait 1
show LevelController/resources
click World/Smithy/Canvas/staff_button", "level_3");
            string[] shows = Play.Shows(output);
            Assert.Contains("marker sprite=staff_marker", shows[1]);                                 // asked for
            Assert.DoesNotContain("marker sprite", shows[2]);                                        // at work
            Assert.Contains("UpdateReadyInfo shaft\nWorker road: 29; 0; 3; 31; \n", output);        // to the yard, not home
            Assert.Contains("fineshed stage \"unload\"", output);
            // Only "value=0." is matched, so any queue fraction below 1 passes.
            Assert.Contains("queue_timing value=0.", shows[3]);
            // The 7.5 from 5 * 1.5 shows as 7.
            Assert.Contains("iron text=\"7\"", shows[4]);                                             // 5 * 1.5
            Assert.Contains("fineshed stage \"work\" №2", output);                                    // released
        }

        [Fact]
        public void Altar_ThreeClicksCallAWorker_HisArrivalOpensTheStonesPuzzle_WhichHoldsTime_SkipSolvesIt() {
            // Two clicks show the clicker's helper text and its part-filled circle. The third
            // calls a worker whose arrival opens the stones puzzle. A bell click meanwhile sends
            // no one, skip solves the puzzle, and the altar goal is then checked.
            string output = Play.Run(Begin + @"
show World/Altar/HitImage
click World/Altar/Canvas/clicker
click World/Altar/Canvas/clicker
wait 0.5
show World/Altar/Canvas
click World/Altar/Canvas/clicker
wait 2
show LevelController/Circle_minigame_panel
click World/Bell
wait 1
click LevelController/Circle_minigame_panel/skip
show LevelController/Circle_minigame_panel
wait 3.2
show LevelController/objectives", "level_3");
            string[] shows = Play.Shows(output);
            Assert.Contains("clicker_helper\n    Text text=\"Click the altar three times\"", shows[1]);
            Assert.Contains("clicker (button)\n    Circle sprite=click_circle fill=0.", shows[2]);
            // Only output after the "> wait 2" echo is searched, so the worker was sent by the
            // third click.
            Assert.Contains("addWorkerTarget Altar", output.Substring(At(output, "> wait 2")));
            Assert.Contains("stone1 sprite=stone (button)", shows[3]);
            Assert.Contains("skip sprite=button (button)", shows[3]);
            Assert.DoesNotContain("addWorkerTarget Bell", output);                                    // the open puzzle takes the clicks
            Assert.DoesNotContain("stone1 sprite", shows[4]);
            Assert.Contains("BG sprite=circle_light", shows[4]);
            // "wake" finishes after the "> wait 3.2" echo, so time stood still while the puzzle
            // was open.
            Assert.True(At(output, "fineshed stage \"wake\"") > At(output, "> wait 3.2"));
            Assert.DoesNotContain("\"Tree\" has fineshed", output);                                // the rain's 3 s never passed
            Assert.Contains("goal3 text=\"    Wake the altar\"\n    check", shows[5]);
        }

        [Fact]
        public void Cloud_ItsTimerCountsThreeSecondsThenGrowsTheTree() {
            // The tree takes no click while the cloud's timer runs. After 3 s the cloud finishes
            // "inactive" with its cloud and rain renderers off. The tree is then chopped, and wood
            // reads 50.
            string output = Play.Run(Begin + @"
click World/Tree
show World/Cloud/Canvas
wait 3
inspect World/Cloud/main_image
click World/Tree
wait 5
show LevelController/resources", "level_3");
            string[] shows = Play.Shows(output);
            Assert.Contains("(World/Tree catches no click)", output);
            // The bar starts near empty, matched only as "fill=0.0".
            Assert.Contains("bar sprite=cloud_bar fill=0.0", shows[1]);
            Assert.Contains("fineshed stage \"inactive\"", output);
            Assert.Contains("cloud pos=(0, 0, 0) sr=cloud (off)\n  rain pos=(0, 0, 0) sr=rain (off)", shows[2]);   // the rain stops
            Assert.Contains("fineshed stage \"chop\"", output);
            Assert.Contains("wood text=\"50\"", shows[3]);
        }

        [Fact]
        public void Bell_RingingRunsItsChain_TheBirdTheBoatAndTheCartFly_TheDruidTeleports() {
            // One bell click runs a chain. The bird turns on its way and lands at (-1, 2.5, 0),
            // the boat and the cart reach their final places, and the druid is away and then back
            // after 3.5 s.
            string output = Play.Run(Begin + @"
click World/Bell
wait 1.45
inspect World/Bird
wait 2
inspect World/Bird
inspect World/Boat
inspect World/Cart
show World/Druid
wait 3.5
show World/Druid", "level_3");
            string[] shows = Play.Shows(output);
            Assert.DoesNotContain("Bird pos=(2, 2.5, 0)", shows[1]);                                  // on its way, turning
            Assert.Contains(" rot=(0, 0, ", shows[1]);
            Assert.Contains("Bird pos=(-1, 2.5, 0)", shows[2]);
            Assert.Contains("Boat pos=(1, -2.5, 0) sr=boat", shows[3]);
            Assert.Contains("main_image pos=(0, 1, 0)", shows[4]);                                     // at its final position
            Assert.Contains("final_position pos=(0, 1, 0) sr=final_position\n    crater", shows[4]);
            // Nothing is listed under Druid before the next echo, so while away none of his
            // children is shown.
            Assert.StartsWith("level_3\nDruid\n>", shows[5]);                                            // away
            Assert.Contains("Druid\n  image", shows[6]);                                              // back after 3.5 s
        }

        [Fact]
        public void Shrine_HiddenAndShownAgain_ItsRingIsNotSetUpTwice() {
            // Collects the lines the in-process run prints, so the log can be searched after the
            // body ends.
            var logged = new List<string>();
            Play.InProcess("Level3Tests", logged, () => {
                Play.Start("level_3");
                Play.Commands(Begin.Trim().Split('\n'));
                GameObject shrine = GameObject.Find("World/Shrine");
                shrine.SetActive(false);
                // Switching the shrine off and on makes Unity run its OnDisable and OnEnable once
                // more before the ring is used.
                shrine.SetActive(true);
                Play.Commands("wait 0.1", "click World/Shrine", "click LevelController/shrine_ring/bonus", "wait 0.1");
            });
            Assert.Contains(logged, s => s.StartsWith("addWorkerTarget Shrine"));
            Assert.DoesNotContain(logged, s => s.Contains("Exception"));               // a ready effect per blessing, not one per enable
        }

        // ------------------------------------------------------------------ rules, in-process
        [Fact]
        public void Chain_ALoopOfZeroTimesFiresOnceAFrame() {
            Engine.Reset();
            int fired = 0;
            var chain = new GameObject("bell").AddComponent<ChainOfInteraction>();
            chain.IsLoop = true;
            chain.Interactions = new[] { new UnityEngine.Events.UnityEvent() };
            chain.Times = new[] { 0f };
            // The listener turns the loop off at the 100th call, so a loop of zero times cannot
            // run without end.
            chain.Interactions[0].AddListener(() => { if (++fired == 100) chain.IsLoop = false; });   // ends a loop that never yields
            // StartInteraction fires once at once, so the count is 1 before any frame. Each frame
            // then adds exactly one more.
            chain.StartInteraction();
            Assert.Equal(1, fired);
            Engine.Frame(1 / 30f);
            Assert.Equal(2, fired);
        }

        [Fact]
        public void Craft_RefusedWithoutItsResources_OrForAnUnknownRecipe() {
            // A level controller and one recipe needing one crystal are set up, with nothing in
            // the inventory. Index 0 is refused for lack of the crystal and index 1 for lying past
            // the list, so no amulet enters the inventory.
            Engine.Reset();
            // The base-resource list is empty, so the recipe's crystal is the only need in play.
            ResourceList.BaseResources = new Sprite[0];
            var go = new GameObject("LevelController");
            go.AddComponent<Canvas>();
            var level = go.AddComponent<CLevelController>();
            Sprite crystal = Host.Scenes.Blank("crystal"), amulet = Host.Scenes.Blank("amulet");
            var recipe = new GameObject("amulet").AddComponent<CCraftConfig>();
            recipe.NeedObject = Host.Scenes.Res(crystal, 1);
            recipe.Sprite = amulet;
            var panel = new GameObject("craft_panel");
            panel.SetActive(false);                                                                  // its OnEnable needs the list
            var craft = panel.AddComponent<CCraftController>();
            Host.Scenes.Set(craft, "craft_objects", new List<CCraftConfig> { recipe });
            craft.pressCreateObjectButton(0);
            craft.pressCreateObjectButton(1);
            Assert.Equal(0, level.getInventoryObjectCount(amulet));
        }

        [Fact]
        public void StonesPuzzle_SolvedOnlyWhenEveryStoneIsInPlace() {
            // Builds a puzzle from scratch: an altar with one stage, and a circle holding stone,
            // stone_set, stone, an Animation with three "final" children, Light and BG. The three
            // stone-named children get Buttons.
            ObjectsMiniGameCircle Open() {
                Engine.Reset();
                var altar = new GameObject("Altar").AddComponent<CUniversalObject>();
                altar.config = new CObjectConfig { arr_stage = new[] { new Stage { WorkTime = -4 } } };
                var go = new GameObject("circle", typeof(RectTransform));
                go.AddComponent<BoxCollider2D>();
                foreach (string n in new[] { "stone", "stone_set", "stone", "Animation", "Light", "BG" }) {
                    var child = new GameObject(n, typeof(RectTransform));
                    child.transform.SetParent(go.transform);
                    // Every child other than Animation gets an Image whose blank sprite carries
                    // the child's name, which is what the sprite-name checks read.
                    if (n == "Animation") for (int i = 0; i < 3; i++) new GameObject("final", typeof(RectTransform)).transform.SetParent(child.transform);
                    else child.AddComponent<Image>().sprite = Host.Scenes.Blank(n);
                    if (n.StartsWith("stone")) child.AddComponent<Button>();
                }
                var puzzle = go.AddComponent<ObjectsMiniGameCircle>();
                puzzle.Open(altar);
                return puzzle;
            }
            var p = Open();
            // The same list object is read again by the second Solve, so the second Open refills
            // it rather than replacing it.
            var stages = (List<int>)Host.Scenes.Get(p, "ButtonsStages");
            var buttons = p.GetComponentsInChildren<Button>();
            void Solve() {
                Assert.Equal(3, stages.Count);
                Assert.NotEqual(0, stages[0]);                                                       // never opens solved
                // On open every stone shows the "stone" sprite, even the child first given
                // "stone_set".
                Assert.All(buttons, b => Assert.Equal("stone", b.image.sprite.name));
                // Stones are set in the order 1, 2, 0, each clicked until its stage is 0. The
                // Count guard ends the loop once the solved puzzle empties the list, where
                // indexing it would fail.
                foreach (int stone in new[] { 1, 2, 0 })
                    while (stages.Count > 0 && stages[stone] != 0) {
                        // The click on stone 0 at stage 3 is taken as the solving one, so its
                        // sprite is not checked afterwards.
                        bool last = stone == 0 && stages[0] == 3;
                        Assert.True(buttons[stone].gameObject.activeSelf);
                        p.ClickOn(stone);
                        // A stone at stage 0 shows "stone_set", and any other stage shows "stone".
                        if (!last) Assert.Equal(stages[stone] == 0 ? "stone_set" : "stone", buttons[stone].image.sprite.name);
                    }
                Assert.Empty(stages);                                                                // solved: the stones go
                Assert.All(buttons, b => Assert.False(b.gameObject.activeSelf));
            }
            Assert.Equal(3, buttons.Length);
            Solve();
            p.ClickOn(0);                                                                            // later clicks do nothing
            Assert.Empty(stages);
            // Up to 40 frames of 0.1 s, 4 s in all, for the fade to finish and the panel to turn
            // itself off.
            for (int i = 0; i < 40 && p.gameObject.activeSelf; i++) Engine.Frame(0.1f);             // the fade, then it closes
            Assert.False(p.gameObject.activeSelf);
            // activateObj gives back the altar from the first Open, so the same altar opens the
            // second puzzle.
            p.Open((CUniversalObject)Host.Scenes.Get(p, "activateObj"));                               // a second puzzle
            Assert.All(buttons, b => Assert.True(b.gameObject.activeSelf));
            // The second Open brings BG's alpha back to 1 after the fade.
            Assert.Equal(1f, p.transform.Find("BG").GetComponent<Image>().color.a);
            Solve();
        }
    }
}
