using UnityEngine;

namespace game {
    /// <summary>
    /// Who can do the work of a stage. Each kind is a bit, so a requirement matches every worker
    /// that shares a bit with it (CommonIncludes.IncludePeopleType): an upgraded hero holds both
    /// the plain and the powered bit and so does the work of either. E_TIME has no bit: the stage
    /// runs on time alone and no worker matches it. Values stay below 256, since a bubble packs
    /// two of them into one int, and each value indexes CBubble.PeopleTypeToSprite.
    /// </summary>
    [System.Flags]
    public enum E_PEOPLE_TYPE {
        E_TIME = 0,
        E_WORKER = 1,
        E_CLICK = 2,
        E_HERO_WARRIOR = 4,
        E_HERO_WARRIOR_POW = 8,
        E_HERO_DRUID = 16,
        E_HERO_DRUID_POW = 32,
        E_KING = E_HERO_WARRIOR | E_HERO_WARRIOR_POW,
        E_QUEEN = E_HERO_DRUID | E_HERO_DRUID_POW
    }
}
