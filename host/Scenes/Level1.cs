// The host's first play level, "level_1" (built in code in place of the scene file): the castle with
// one worker (a second one can be hired at its own button), a berry bush and a tree to gather from, a
// house built for wood and food and upgraded for gold, and a tavern that hires a worker. Distances and
// work times are short so a run takes little simulated time.
using game;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        [Scene("level_1")]
        static void Level1() {
            LevelParts p = LevelBase("level1_dialog_");
            // Waypoints: 0 home, 1 crossing, 2 bush, 3 house, 4 tree, 5 the way round the house, 6 tavern.
            WaypointGraph(p, new[] {
                new Vector3(0, 0), new Vector3(1, 0), new Vector3(1, 1), new Vector3(2, 0),
                new Vector3(3, 0), new Vector3(2, -1), new Vector3(0, 1),
            }, new[] { 0, 1, 1, 2, 1, 3, 3, 4, 1, 5, 5, 4, 1, 6 });
            CUnitController castle = Castle(p, Vector3.zero, 1f, "Gather", "Chop", "Build");
            HireButton(castle, Res(p.Food, 20));

            var bush = UniversalObject(p, "Bush", "obj_bush", new Vector3(1, 1.3f),
                ObjectStage("gather", null, Res(p.Food, 10), 1, Needs("Gather")));
            Repeat(bush, 1, 3);
            var tree = UniversalObject(p, "Tree", "obj_tree", new Vector3(3.3f, 0),
                ObjectStage("grow", null, null, 0.5f, Needs(null, E_PEOPLE_TYPE.E_TIME)),
                ObjectStage("chop", null, Res(p.Wood, 10), 1, Needs("Chop")));
            Repeat(tree, 2, 3);
            // The tree's growing starts with the level: the first monolog line.
            tree.config.arr_stage[0].interaction.StartInteraction.AddPersistentListener(p.Monolog, "ShowNextMonolog");
            var house = UniversalObject(p, "House", "obj_house", new Vector3(2, 0.3f),
                ObjectStage("build", Res(p.Wood, 20, p.Food, 10), null, 1.5f, Needs("Build")),
                ObjectStage("upgrade", Res(p.Wood, 10), Res(p.Gold, 5), 0));
            Upgrade(house, E_UPGRADE_TYPE.E_WOOD_UPGRADE);
            house.config.arr_stage[0].interaction.EndInteraction.AddPersistentListener(p.Monolog, "ShowNextMonolog");
            var tavern = UniversalObject(p, "Tavern", "obj_tavern", new Vector3(-0.3f, 1.2f),
                ObjectStage("build", Res(p.Wood, 10), null, 1, Needs("Build")),
                ObjectStage("hire", Res(p.Food, 20), null, 0));
            // Each object's "offset": where a worker stands beside it, nearest a waypoint the object does not block.
            Obj("offset", bush.transform).transform.position = new Vector3(0.8f, 0.4f);
            Obj("offset", tree.transform).transform.position = new Vector3(2.6f, -0.7f);
            Obj("offset", house.transform).transform.position = new Vector3(1.4f, 0.2f);
            Obj("offset", tavern.transform).transform.position = new Vector3(-0.3f, 0.4f);
            // A worker is hired only by the paid upgrade: a plain click also ends this worker-less stage.
            Upgrade(tavern, E_UPGRADE_TYPE.E_WORKER_UPGRADE).UpgradeButton.onClick.AddPersistentListener(castle, "AddArtefactWorker");

            var puzzle = Obj("PuzzlePart", p.World);
            puzzle.transform.position = new Vector3(-1, -0.5f);
            Add<SpriteRenderer>(puzzle, r => r.sprite = Blank("puzzle_part"));
            Add<BoxCollider2D>(puzzle, c => c.size = new Vector2(0.3f, 0.3f));
            Add<PuzzlePart>(puzzle);

            // The level's tutorial hint; the controller hides every CTutorialControl when the level is complete.
            Add<CTutorialControl>(Label("tutorial", p.Hud, "Click an object to send a worker to it.").gameObject);

            LevelDecorations(p.World);
            var c = p.Config;
            c.start_resorce = Res(p.Food, 10, p.Wood, 20);
            c.wood_upgrade_count = 2;
            c.max_worker_count = 2;
            c.objectives.Add(Goal("level1_goal_house", "house", -1, 1));
            c.objectives.Add(Goal("level1_goal_tavern", "tavern", -1, 1));
            c.objectives.Add(Goal("level1_goal_food", p.Food, 30));
            c.EndLevelEvent.AddPersistentListener(castle, "endLevelDance");
        }
    }
}
