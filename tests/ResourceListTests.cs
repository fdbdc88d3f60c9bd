// Rules the level jobs rest on: resource arithmetic and the worker-type test.
using System.Linq;
using game;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ResourceListTests
    {
        /// <summary>
        /// Each resource is a distinct sprite object used as a key.
        /// </summary>
        static readonly Sprite Food = Res("food"), Wood = Res("wood"), Gold = Res("gold"), Key = Res("hiden_key");

        static Sprite Res(string name) {
            Sprite s = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
            s.name = name;
            return s;
        }

        static ResourceList List(params (Sprite, int)[] items) {
            var list = new ResourceList();
            foreach (var (sprite, count) in items) list.AddResource(sprite, count);
            return list;
        }

        [Fact]
        public void Arithmetic_AddsAndRemovesByKey_MissingKeysReadZero_OrderIsInsertion() {
            // Wood 5 - 7 = -2 and Food 10 + 3 = 13, while Gold 2 is added last. The stock may go
            // negative, and keys keep the order in which they were first added.
            var stock = List((Wood, 5), (Food, 10));
            Assert.Equal(0, stock[Gold]);
            stock.AddResourceList(List((Food, 3), (Gold, 2)));
            stock.RemResourceList(List((Wood, 7)));
            Assert.Equal(new[] { Wood, Food, Gold }, stock.Keys.ToArray());
            Assert.Equal(new[] { -2, 13, 2 }, stock.Values.ToArray());

            // Changing the copy leaves the original's Gold at 2.
            var copy = stock.Copy();
            copy.AddResource(Gold, 1);
            Assert.Equal(2, stock[Gold]);
            Assert.True(new ResourceList().isEmpy());
        }

        [Fact]
        public void Split_PositivesAndNegatives_NegativesComeBackPositive() {
            var change = List((Food, 4), (Wood, -3), (Gold, 0));
            // An entry of 0 lands in neither split list.
            var plus = change.getPositiveValues();
            var minus = change.getNegativeValues();
            Assert.Equal(4, plus[Food]);
            Assert.False(plus.ContainsKey(Wood));
            Assert.Equal(3, minus[Wood]);
            Assert.False(minus.ContainsKey(Food) || minus.ContainsKey(Gold));

            // Only the positive entry is removed; the negative and zero entries stay.
            change.RemovePositiveValues();
            Assert.Equal(new[] { Wood, Gold }, change.Keys.ToArray());
        }

        [Fact]
        public void BaseResources_CountsFollowTheirOrder_HiddenOnesAreNotShown() {
            // BaseResources is static and shared, so setting it here reaches any later test that
            // reads it.
            ResourceList.BaseResources = new[] { Food, Wood, Gold };
            // The counts go to BaseResources by position: Food 5, Wood 0, Gold 7.
            var start = new ResourceList(new[] { 5, 0, 7 });
            Assert.Equal(5, start[Food]);
            Assert.Equal(7, start[Gold]);
            Assert.True(ResourceList.isBase(Wood));
            Assert.False(ResourceList.isBase(Key));
            Assert.False(ResourceList.isNeedShow(Key));
            Assert.True(ResourceList.isNeedShow(Food));
        }

        [Fact]
        public void PeopleType_AWorkerDoesOnlyWhatItsTypeIncludes() {
            Assert.True(CommonIncludes.IncludePeopleType(E_PEOPLE_TYPE.E_WORKER, E_PEOPLE_TYPE.E_WORKER));
            Assert.False(CommonIncludes.IncludePeopleType(E_PEOPLE_TYPE.E_HERO_WARRIOR, E_PEOPLE_TYPE.E_WORKER));
            Assert.True(CommonIncludes.IncludePeopleType(E_PEOPLE_TYPE.E_HERO_WARRIOR, E_PEOPLE_TYPE.E_KING));
            Assert.False(CommonIncludes.IncludePeopleType(E_PEOPLE_TYPE.E_HERO_DRUID, E_PEOPLE_TYPE.E_KING));
            Assert.False(CommonIncludes.IncludePeopleType(E_PEOPLE_TYPE.E_TIME, E_PEOPLE_TYPE.E_WORKER));
        }
    }
}
