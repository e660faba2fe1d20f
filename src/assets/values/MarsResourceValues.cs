/*
 * Hands out starting resources to Mars map tiles from pools kept for each terrain, so each terrain
 * works through its whole list before any entry repeats. Each terrain group has a base list and a
 * working pool. When a pool is empty, AddResources shuffles the base list and copies it into the
 * pool, and each tile then takes the first item from its pool. CreateResource picks the pool from
 * the tile's type and writes the result to the tile. The pools belong to the instance, so the
 * sequence carries on across calls on the same object.
 */
using System.Collections.Generic;
using meldenex.data;
using meldenex.data.location;
using meldenex.resources;

namespace meldenex.assets.values
{
    public class MarsResourceValues
    {
        public List<ResourceType> PlainBase = new List<ResourceType> {
            ResourceType.Dust,
            ResourceType.Ice,
            ResourceType.Methane,
            ResourceType.CarbonDioxide,
            ResourceType.CopperOre,
            ResourceType.Quartz,
            ResourceType.Limestone,
            ResourceType.TinOre,
            ResourceType.GalenaOre,
            ResourceType.Gold,
            ResourceType.IronOre,
            ResourceType.Lithium,
            ResourceType.Sulfur
        };

        /// <summary>
        /// Ice appears twice, so two of the nine draws in each crater cycle are Ice.
        /// </summary>
        public List<ResourceType> CraterBase = new List<ResourceType> {
            ResourceType.Dust,
            ResourceType.Ice,
            ResourceType.Ice,
            ResourceType.Methane,
            ResourceType.CopperOre,
            ResourceType.Quartz,
            ResourceType.TinOre,
            ResourceType.IronOre,
            ResourceType.Lithium
        };
        
        public List<ResourceType> FeaturesBase = new List<ResourceType> {
            ResourceType.Dust,
            ResourceType.Ice,
            ResourceType.Methane,
            ResourceType.CarbonDioxide,
            ResourceType.Limestone,
            ResourceType.GalenaOre,
            ResourceType.IronOre,
            ResourceType.Sulfur
        };

        public List<ResourceType> HillsBase = new List<ResourceType> {
            ResourceType.Dust,
            ResourceType.Ice,
            ResourceType.CarbonDioxide,
            ResourceType.CopperOre,
            ResourceType.Quartz,
            ResourceType.Limestone,
            ResourceType.TinOre,
            ResourceType.GalenaOre,
            ResourceType.Gold,
            ResourceType.IronOre,
            ResourceType.Lithium
        };

        private List<ResourceType> MountainBase = new List<ResourceType> {
            ResourceType.Dust,
            ResourceType.CarbonDioxide,
            ResourceType.CopperOre,
            ResourceType.Limestone,
            ResourceType.TinOre,
            ResourceType.GalenaOre,
            ResourceType.Gold,
            ResourceType.IronOre,
            ResourceType.Lithium,
            ResourceType.Sulfur
        };

        // remaining valid resources
        private List<ResourceType> Plain = new List<ResourceType>();
        /// <summary>
        /// Working pools that start empty; the first draw from each one triggers a refill from its
        /// base list.
        /// </summary>
        private List<ResourceType> Crater = new List<ResourceType>();
        private List<ResourceType> Features = new List<ResourceType>();
        private List<ResourceType> Hills = new List<ResourceType>();
        private List<ResourceType> Mountain = new List<ResourceType>();

        /// <summary>
        /// Clearing the target first means a refill never mixes leftover items with the new round.
        /// </summary>
        void AddResources(List<ResourceType> from, List<ResourceType> target)
        {
            target.Clear();
            // The base list itself is shuffled, so its order changes with every refill before it
            // is copied into the pool.
            from.Shuffle();
            target.AddRange(from);
        }

        /// <summary>
        /// Draws from the same Plain pool as plain tiles in CreateResource, so calling it directly
        /// also moves the plain-tile sequence forward.
        /// </summary>
        public ResourceType RandomPlain()
        {
            if(Plain.Count == 0)
            {
                AddResources(PlainBase, Plain);
            }

            return Plain.PopFirstItem();
        }

        public void CreateResource(Tile tile)
        {
            // Any tile type not matched by the switch gets Dust.
            ResourceType type = ResourceType.Dust;

            switch (tile.type)
            {
                case TileType.BrownPlain:
                case TileType.DarkRedPlains:
                case TileType.RedPlains:
                {
                    type = RandomPlain();
                    break;
                }

                case TileType.BrownCrater:
                case TileType.DarkRedCrater:
                case TileType.RedCrater:
                {
                    // Same refill-then-draw pattern as RandomPlain, here using the crater lists;
                    // the cases below repeat it for features, hills and mountains.
                    if(Crater.Count == 0)
                    {
                        AddResources(CraterBase, Crater);
                    }
                    type = Crater.PopFirstItem();
                    break;
                }

                case TileType.BrownDust:
                case TileType.DarkRedStones:
                case TileType.RedRocks:
                {
                    if(Features.Count == 0)
                    {
                        AddResources(FeaturesBase, Features);
                    }
                    type = Features.PopFirstItem();
                    break;
                }

                case TileType.BrownHills:
                case TileType.DarkRedHills:
                case TileType.RedHills:
                {
                    if(Hills.Count == 0)
                    {
                        AddResources(HillsBase, Hills);
                    }
                    type = Hills.PopFirstItem();
                    break;
                }

                case TileType.BrownMountains:
                case TileType.DarkRedMountains:
                case TileType.RedMountains:
                {
                    if(Mountain.Count == 0)
                    {
                        AddResources(MountainBase, Mountain);
                    }
                    type = Mountain.PopFirstItem();
                    break;
                }
            } // switch tile

            // Every call writes a resource to the tile, including the Dust default.
            tile.SetBaseResourceType(type);
        }

    } // class MarsResourceValues
} // namespace meldenex.assets.values
