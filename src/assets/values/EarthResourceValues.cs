/*
 * Hands each map tile a base resource chosen by its terrain. Every terrain group has a fixed base
 * list and a working pool that starts empty. When a pool runs dry, it is refilled with the base
 * list in shuffled order, and entries are then taken from its front. Each base entry therefore
 * comes out once per pass before any entry repeats.
 */
using System.Collections.Generic;
using meldenex.data;
using meldenex.data.location;

namespace meldenex.assets.values
{
	public class EarthResourceValues
	{
		public List<ResourceType> PlainBase = new List<ResourceType>
		{
			ResourceType.CrudeOil,
			ResourceType.RawWood,
			ResourceType.Water,
			ResourceType.Coal,
			ResourceType.CopperOre,
			ResourceType.GalenaOre,
			ResourceType.Gold,
			ResourceType.IronOre,
			ResourceType.Quartz,
			ResourceType.Limestone,
			ResourceType.TinOre
		};

		public List<ResourceType> ForestBase = new List<ResourceType>
		{
			ResourceType.RawWood,
			ResourceType.GalenaOre,
			ResourceType.Sulfur,
			ResourceType.Water,
			ResourceType.Coal,
			ResourceType.Limestone
		};
		
		public List<ResourceType> FeaturesBase = new List<ResourceType>
		{
			ResourceType.RawWood,
			ResourceType.IronOre,
			ResourceType.Limestone,
			ResourceType.GalenaOre,
			ResourceType.Coal,
			ResourceType.CrudeOil,
			ResourceType.Water
		};
		
		public List<ResourceType> HillsBase = new List<ResourceType>
		{
			ResourceType.CopperOre,
			ResourceType.Quartz,
			ResourceType.IronOre,
			ResourceType.GalenaOre,
			ResourceType.Gold,
			ResourceType.Sulfur,
			ResourceType.CrudeOil,
			ResourceType.TinOre,
		};

		/// <summary>
		/// Gold appears twice, so each pass through the mountain pool hands out Gold twice as often
		/// as the other entries.
		/// </summary>
		private List<ResourceType> MountainBase = new List<ResourceType>
		{
			ResourceType.Gold,
			ResourceType.CopperOre,
			ResourceType.Quartz,
			ResourceType.Limestone,
			ResourceType.IronOre,
			ResourceType.TinOre,
			ResourceType.GalenaOre,
			ResourceType.Gold,
			ResourceType.Sulfur,
			ResourceType.Coal,
		};
		
		/// <summary>
		/// The working pools start empty, so the first request for each terrain group fills its
		/// pool from the matching base list.
		/// </summary>
		private List<ResourceType> Plain = new List<ResourceType>();
		private List<ResourceType> Forest = new List<ResourceType>();
		private List<ResourceType> Features = new List<ResourceType>();
		private List<ResourceType> Hills = new List<ResourceType>();
		private List<ResourceType> Mountain = new List<ResourceType>();

		
		/// <summary>
		/// Shuffles the base list and copies its new order into the pool. The pool is cleared
		/// first, so it ends up holding exactly one pass of the base list.
		/// </summary>
		private void AddResources(List<ResourceType> from,List<ResourceType> target)
		{
			target.Clear();
			from.Shuffle();
			target.AddRange(from);
		}
		
		/// <summary>
		/// Plain tiles in CreateResource and EarthValues.GetRandomPlainResource both draw from this
		/// one pool, so calls from either place use up the same pass.
		/// </summary>
		public ResourceType RandomPlain()
		{
			if(Plain.Count == 0)
			{
				AddResources(PlainBase,Plain);
			}
			
			return Plain.PopFirstItem();
		}

		public void CreateResource(Tile tile)
		{
			// Any tile type that no case below matches keeps Water as its resource.
			ResourceType type = ResourceType.Water;
			switch(tile.type)
			{
				case TileType.DesertPlain:
				case TileType.ForestPlain:
				case TileType.SnowPlain:
					type = RandomPlain();
					break;
				case TileType.DesertPlants:
				case TileType.ForestPlants:
				case TileType.SnowPlants:
					if(Forest.Count == 0)
					{
						AddResources(ForestBase,Forest);
					}
					type = Forest.PopFirstItem();
					break;
				case TileType.DesertFeatures:
				case TileType.ForestFeatures:
				case TileType.SnowFeatures:
					if(Features.Count == 0)
					{
						AddResources(FeaturesBase,Features);
					}
					type = Features.PopFirstItem();
					break;
				case TileType.DesertHills:
				case TileType.ForestHills:
				case TileType.SnowHills:
					if(Hills.Count == 0)
					{
						AddResources(HillsBase,Hills);
					}
					type = Hills.PopFirstItem();
					break;
				case TileType.DesertMountain:
				case TileType.ForestMountain:
				case TileType.SnowMountain:
					if(Mountain.Count == 0)
					{
						AddResources(MountainBase,Mountain);
					}
					type = Mountain.PopFirstItem();
					break;
			}
			// The chosen type is handed to the tile, and every case's pool then holds one fewer
			// entry.
			tile.SetBaseResourceType(type);
		}
	}
}
