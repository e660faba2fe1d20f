/*
 * Deals one raw resource at a time to asteroid tiles from shuffled per-colour lists, plus one
 * mixed list for plain tiles. Each working list is filled from its base list only when empty, so a
 * colour's resources are handed out in shuffled rounds rather than picked independently each time.
 * State persists in the private lists for as long as the instance lives. AsteroidValues creates
 * one instance and routes all tile and plain-resource requests through it.
 */
using System.Linq;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using meldenex.data;
using meldenex.control;
using meldenex.data.location;

namespace meldenex.assets.values {
    public class AsteroidResourceValues {
        /// <summary>
        /// Hydroxyl appears in all three colour lists, so every colour can yield it. The blue and
        /// red lists have five entries each and the green list has seven.
        /// </summary>
        public List<ResourceType> AsteroidBlueBase   = new List<ResourceType>(new[] {ResourceType.Hydroxyl, ResourceType.Graphite, ResourceType.IronOre, ResourceType.AsteroidSoil, ResourceType.GalenaOre });
        public List<ResourceType> AsteroidRedBase  = new List<ResourceType>(new[] {ResourceType.Hydroxyl, ResourceType.Quartz, ResourceType.Limestone, ResourceType.Uranium, ResourceType.Gold });
        public List<ResourceType> AsteroidGreenBase  = new List<ResourceType>(new[] {ResourceType.Hydroxyl, ResourceType.CarbonDioxide, ResourceType.Nickel, ResourceType.TinOre, ResourceType.Nitrogen, ResourceType.Bromellite, ResourceType.Lithium });
        /// <summary>
        /// This is the union of the three colour lists with Hydroxyl listed once, giving 15
        /// entries. RandomPlain draws from it.
        /// </summary>
        public List<ResourceType> AsteroidFullBase  = new List<ResourceType>(new[] {
                ResourceType.Hydroxyl, ResourceType.Graphite, ResourceType.IronOre, ResourceType.AsteroidSoil, ResourceType.GalenaOre,
                ResourceType.Quartz, ResourceType.Limestone, ResourceType.Uranium, ResourceType.Gold,
                ResourceType.CarbonDioxide, ResourceType.Nickel, ResourceType.TinOre, ResourceType.Nitrogen, ResourceType.Bromellite, ResourceType.Lithium
        });

        /// <summary>
        /// These working lists start empty, so the first request for each colour triggers a fill.
        /// </summary>
        private List<ResourceType> AsteroidBlue  = new List<ResourceType>();
        private List<ResourceType> AsteroidRed = new List<ResourceType>();
        private List<ResourceType> AsteroidGreen = new List<ResourceType>();
        private List<ResourceType> AsteroidFull = new List<ResourceType>();

        public ResourceType RandomPlain() {
            // The count is checked before each pop, so an empty list is refilled with a freshly
            // shuffled copy before an item is taken.
            if(AsteroidFull.Count == 0) {
                AddResources(AsteroidFullBase, AsteroidFull);
            }

            return AsteroidFull.PopFirstItem();
        }

        private void AddResources(List<ResourceType> fromType, List<ResourceType> targetList) {
            // Clearing first keeps any leftover entries from mixing into the new round.
            targetList.Clear();
            // Shuffle runs on the public base list itself before copying, so the target receives
            // the base list in its post-shuffle order.
            fromType.Shuffle();
            targetList.AddRange(fromType);
        }

        public void CreateResource(Tile tile) {
            // AsteroidVoid and any other unlisted tile type match no case, so NULL is what those
            // tiles receive.
            var resource = ResourceType.NULL;

            switch (tile.type) {
                case TileType.AsteroidBlue:
                    if(AsteroidBlue.Count == 0) {
                        AddResources(AsteroidBlueBase, AsteroidBlue);
                    }

                    resource = AsteroidBlue.PopFirstItem();
                    break;

                case TileType.AsteroidRed:
                    if(AsteroidRed.Count == 0) {
                        AddResources(AsteroidRedBase, AsteroidRed);
                    }

                    resource = AsteroidRed.PopFirstItem();
                    break;

                case TileType.AsteroidGreen:
                    if(AsteroidGreen.Count == 0) {
                        AddResources(AsteroidGreenBase, AsteroidGreen);
                    }

                    resource = AsteroidGreen.PopFirstItem();
                    break;

            }

            // This is called for every tile, including unmatched types, which are set to NULL
            // rather than left unchanged.
            tile.SetBaseResourceType(resource);
        }

    }

}
