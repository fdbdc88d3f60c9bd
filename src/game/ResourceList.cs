using UnityEngine;
using System;
using System.Collections.Generic;

namespace game
{
    /// <summary>
    /// Amounts of resources keyed by their icon sprite, kept in insertion order. A missing key
    /// reads as 0.
    /// </summary>
    [Serializable]
    public class ResourceList : SerializableDictionary<Sprite, int>
    {
        /// <summary>
        /// The level's base resources (food, wood and the like), set by CLevelController.
        /// </summary>
        public static Sprite[] BaseResources;

        /// <summary>
        /// Sprites named with this prefix are hidden resources: counters that are kept in the
        /// stock but never shown as income, in the HUD, in bubbles or in the inventory.
        /// </summary>
        const string HidenPrefix = "hiden_";

        public ResourceList() :
        base(0)
        {
        }

        /// <summary>
        /// Takes one amount per base resource, in BaseResources order, so {5, 0, 0} gives 5 of the
        /// first base resource and 0 of the next two.
        /// </summary>
        public ResourceList(int[] countsPerBaseResource) :
        base(countsPerBaseResource.Length)
        {
            for (int i = 0; i < countsPerBaseResource.Length; i++)
                AddResource(BaseResources[i], countsPerBaseResource[i]);
        }

        public new int this[Sprite key]
        {
            get
            {
                int count;
                return TryGetValue(key, out count) ? count : 0;
            }
            set { base[key] = value; }
        }

        public static bool isBase(Sprite sprite)
        {
            return Array.IndexOf(BaseResources, sprite) >= 0;
        }

        public static bool isNeedShow(Sprite sprite)
        {
            return !sprite.name.StartsWith(HidenPrefix);
        }

        public void AddResource(Sprite sprite, int count)
        {
            this[sprite] += count;
        }

        public void AddResourceList(ResourceList list)
        {
            foreach (KeyValuePair<Sprite, int> pair in list)
                AddResource(pair.Key, pair.Value);
        }

        public void RemResourceList(ResourceList list)
        {
            foreach (KeyValuePair<Sprite, int> pair in list)
                AddResource(pair.Key, -pair.Value);
        }

        public bool isEmpy()
        {
            return Count == 0;
        }

        public ResourceList getPositiveValues()
        {
            ResourceList result = new ResourceList();
            foreach (KeyValuePair<Sprite, int> pair in this)
                if (pair.Value > 0)
                    result.Add(pair.Key, pair.Value);
            return result;
        }

        /// <summary>
        /// The negative amounts as positive ones, e.g. -3 gives 3, ready to be added to a need.
        /// </summary>
        public ResourceList getNegativeValues()
        {
            ResourceList result = new ResourceList();
            foreach (KeyValuePair<Sprite, int> pair in this)
                if (pair.Value < 0)
                    result.Add(pair.Key, -pair.Value);
            return result;
        }

        /// <summary>
        /// Drops the entries with a positive amount, so a list holding only additions becomes empty.
        /// </summary>
        public void RemovePositiveValues()
        {
            foreach (KeyValuePair<Sprite, int> pair in getPositiveValues())
                Remove(pair.Key);
        }

        public ResourceList Copy()
        {
            ResourceList copy = new ResourceList();
            copy.AddResourceList(this);
            return copy;
        }
    }
}
