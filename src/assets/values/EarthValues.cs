/*
 * Defines the home planet's rules: terrain odds, the tech tree toward a rocket, raw and crafted
 * material levels, starting unlocks, city names and interface sprites. Apply copies the planet's
 * settings into the shared Values object and, when graphics is true, swaps in its sprites. Tile
 * creation first picks a terrain type from a noise index into a fixed table, then hands each tile
 * to EarthResourceValues for its resource. Tech progress has two forms: CalculateTechLevel returns
 * a 1-based level, while TechTreeResources takes a 0-based index into the same tab list.
 */
using System.Collections.Generic;
using System.Linq;
using meldenex.data;
using meldenex.data.location;
using meldenex.utils;

namespace meldenex.assets.values
{
	public class EarthValues : MapValues
	{
		//graphic references
		public EarthGraphicAssets graphicAssets;
		
		/// <summary>
		/// This one instance owns the shared resource pools, so every tile created through this map
		/// draws from the same passes.
		/// </summary>
		public EarthResourceValues resourceValues;

		/// <summary>
		/// The count is taken from the static table, so adding or removing table entries changes
		/// the range of the noise index automatically.
		/// </summary>
		private int _tilesCount = HeightTiles.Length;

		public EarthValues()
		{
			resourceValues = new EarthResourceValues();
		}

		//all possible mats
		//material structure is ordered per depth in the tech tree
		//with [0] being 0 and usually extractable and [3] tend to be manufactured with [2] mats but not means that's true all the time
		//tab layers of 0 use extractibles./craft builds etc
		//tab layers of 1 use level 0 mats
		//tab layers of 2 use level 0 and 1 mats and so on
		private List<ResourceType> _rawMaterials = new List<ResourceType>()
		{
			ResourceType.RawWood,
			ResourceType.Coal,
			ResourceType.Water,
			ResourceType.CopperOre,
			ResourceType.Quartz,
			ResourceType.Limestone,
			ResourceType.TinOre,
			ResourceType.IronOre,
			ResourceType.GalenaOre,
			ResourceType.CrudeOil,
			ResourceType.Gold,
			ResourceType.Sulfur,
		};
		
		/// <summary>
		/// Level 0 repeats _rawMaterials in the same order. Each later level lists materials built
		/// from earlier levels, ending with the rocket alone at level 9.
		/// </summary>
		private List<List<ResourceType>> _craftedLevels = new List<List<ResourceType>>()
		{
			new List<ResourceType>
			{
				ResourceType.RawWood,
				ResourceType.Coal,
				ResourceType.Water,
				ResourceType.CopperOre,
				ResourceType.Quartz,
				ResourceType.Limestone,
				ResourceType.TinOre,
				ResourceType.IronOre,
				ResourceType.GalenaOre,
				ResourceType.CrudeOil,
				ResourceType.Gold,
				ResourceType.Sulfur,
			},
			new List<ResourceType>
			{
				ResourceType.Carbon,
				ResourceType.Wood,
				ResourceType.WoodPlanks,
				ResourceType.Chloride,
				ResourceType.Hydrogen,
			},
			new List<ResourceType>
			{
				ResourceType.GoldFoil,
				ResourceType.CopperPlates,
				ResourceType.HydrogenChloride,
				ResourceType.IronPlates,
				ResourceType.SulfuricAcid,
				ResourceType.LeadPlates,
				ResourceType.Kerosine,
				ResourceType.Silicone,
			},
			new List<ResourceType>
			{
				ResourceType.CopperWire,
				ResourceType.CalciumChloride,
				ResourceType.LeadAcidBattery,
				ResourceType.SteelPlates,
				ResourceType.R1RocketFuel,
			},
			new List<ResourceType>
			{
				ResourceType.IronChloride,
				ResourceType.TinPlates,
				ResourceType.BasicCircuitBoard,
				ResourceType.TinnedCopperWire,
			},
			new List<ResourceType>
			{
				ResourceType.BasicElectronicComponents,
				ResourceType.BasicElectronicBoard,
				ResourceType.CircuitPanels,
				ResourceType.CircuitBoard,
			},
			new List<ResourceType>
			{
				ResourceType.ElectronicCircuitBoard,
				
			},
			new List<ResourceType>
			{
				ResourceType.Cockpit,
				ResourceType.ColonistPod,
				ResourceType.RocketHydrogenTank,
				ResourceType.F1RocketEngine,
			},
			new List<ResourceType>
			{
				ResourceType.Lower,
				ResourceType.Upper,
			},
			new List<ResourceType>
			{
				ResourceType.Rocket,
			},
		};
		
		//onion layer tech tree
		private List<ResourceType> TechTreeLevels =  new List<ResourceType>
		{
			ResourceType.BasicCircuitBoard,
			ResourceType.BasicElectronicComponents,
			ResourceType.CircuitBoard,
			ResourceType.RocketHydrogenTank,
			ResourceType.F1RocketEngine,
			ResourceType.Cockpit,
			ResourceType.ColonistPod,
			ResourceType.Rocket,
		};

		/// <summary>
		/// Each key is one of the tabs in TechTreeLevels. Its list holds the materials that tab
		/// shows, ending with the tab's own product. The Rocket entry lists the other rocket parts
		/// plus Upper and Lower.
		/// </summary>
		private Dictionary<ResourceType, List<ResourceType>> TechTree =
			new Dictionary<ResourceType, List<ResourceType>>
			{
				{
					ResourceType.BasicCircuitBoard, new List<ResourceType>
					{
						ResourceType.RawWood, 
						ResourceType.CopperOre,
						ResourceType.Water,
						ResourceType.Coal,
						ResourceType.Carbon,
						ResourceType.Wood,
						ResourceType.WoodPlanks,
						ResourceType.CopperPlates,
						ResourceType.CopperWire,
						ResourceType.BasicCircuitBoard
					}
				},
				{
					ResourceType.BasicElectronicComponents, new List<ResourceType>
					{
						ResourceType.Quartz,
						ResourceType.CopperOre,
						ResourceType.Coal,
						ResourceType.Water,
						ResourceType.Limestone,
						ResourceType.TinOre,
						ResourceType.Silicone,
						ResourceType.Carbon,
						ResourceType.Hydrogen,
						ResourceType.Chloride,
						ResourceType.CopperPlates,
						ResourceType.HydrogenChloride,
						ResourceType.CalciumChloride,
						ResourceType.TinPlates,
						ResourceType.TinnedCopperWire,
						ResourceType.BasicElectronicComponents
					}
				},
				{
					ResourceType.CircuitBoard,new List<ResourceType>
					{
						ResourceType.CopperOre,
						ResourceType.Coal,
						ResourceType.Water,
						ResourceType.Limestone,
						ResourceType.TinOre,
						ResourceType.IronOre,
						ResourceType.Carbon,
						ResourceType.Hydrogen,
						ResourceType.Chloride,
						ResourceType.HydrogenChloride,
						ResourceType.CopperPlates,
						ResourceType.IronChloride,
						ResourceType.CalciumChloride,
						ResourceType.TinPlates,
						ResourceType.CircuitPanels,
						ResourceType.CircuitBoard
					}
				},
				{
					ResourceType.RocketHydrogenTank,new List<ResourceType>
					{
						ResourceType.IronOre,
						ResourceType.Coal,
						ResourceType.Water,
						ResourceType.Quartz,
						ResourceType.Carbon,
						ResourceType.IronPlates,
						ResourceType.Silicone,
						ResourceType.Hydrogen,
						ResourceType.SteelPlates,
						ResourceType.RocketHydrogenTank
					}
				},
				{
					ResourceType.F1RocketEngine,new List<ResourceType>
					{
						ResourceType.Limestone,
						ResourceType.GalenaOre,
						ResourceType.Sulfur,
						ResourceType.Water,
						ResourceType.Coal,
						ResourceType.CrudeOil,
						ResourceType.LeadPlates,
						ResourceType.SulfuricAcid,
						ResourceType.Carbon,
						ResourceType.Kerosine,
						ResourceType.LeadAcidBattery,
						ResourceType.R1RocketFuel,
						ResourceType.F1RocketEngine
					}
				},
				{
					ResourceType.Cockpit,new List<ResourceType>
					{
						ResourceType.Limestone,
						ResourceType.GalenaOre,
						ResourceType.BasicElectronicComponents,
						ResourceType.BasicCircuitBoard,
						ResourceType.LeadPlates,
						ResourceType.BasicElectronicBoard,
						ResourceType.Cockpit
					}
				},
				{
					ResourceType.ColonistPod,new List<ResourceType>
					{
						ResourceType.Gold,
						ResourceType.Water,
						ResourceType.Coal,
						ResourceType.Carbon,
						ResourceType.GoldFoil,
						ResourceType.BasicElectronicComponents,
						ResourceType.CircuitBoard,
						ResourceType.ElectronicCircuitBoard,
						ResourceType.ColonistPod
					}
				},
				{
					ResourceType.Rocket,new List<ResourceType>
					{
						ResourceType.Cockpit,
						ResourceType.ColonistPod,
						ResourceType.RocketHydrogenTank,
						ResourceType.F1RocketEngine,
						ResourceType.Upper,
						ResourceType.Lower,
						ResourceType.Rocket
					}
				},
			};
		
		/// <summary>
		/// The products of the crafted levels are listed flat here, in alphabetical order except
		/// for the last three.
		/// </summary>
		private List<ResourceType> _craftedMaterials = new List<ResourceType>()
		{
			ResourceType.BasicCircuitBoard,
			ResourceType.BasicElectronicBoard,
			ResourceType.BasicElectronicComponents,
			ResourceType.CalciumChloride,
			ResourceType.Carbon,
			ResourceType.Chloride,
			ResourceType.CircuitBoard,
			ResourceType.CircuitPanels,
			ResourceType.GoldFoil,
			ResourceType.Cockpit,
			ResourceType.CopperPlates,
			ResourceType.CopperWire,
			ResourceType.ElectronicCircuitBoard,
			ResourceType.F1RocketEngine,
			ResourceType.Hydrogen,
			ResourceType.HydrogenChloride,
			ResourceType.IronChloride,
			ResourceType.IronPlates,
			ResourceType.Kerosine,
			ResourceType.LeadAcidBattery,
			ResourceType.LeadPlates,
			ResourceType.ColonistPod,
			ResourceType.RocketHydrogenTank,
			ResourceType.R1RocketFuel,
			ResourceType.Silicone,
			ResourceType.SteelPlates,
			ResourceType.SulfuricAcid,
			ResourceType.TinnedCopperWire,
			ResourceType.TinOre,
			ResourceType.TinPlates,
			ResourceType.Wood,
			ResourceType.WoodPlanks,
			ResourceType.Lower,
			ResourceType.Upper,
			ResourceType.Rocket,
		};
		
		/// <summary>
		/// These names are handed out through cityNames, and each string is used as written.
		/// </summary>
		public string[] CityName = new string[]
		{
			"Mansion Rock",
			"Rawood Gulch",
			"Silicone Springs ",
			"Peachy Corners ",
			"Pleasantown",
			"Dolly Oaks",
			"Colonist Hills",
			"Blastwell",
			"Twin Rockets",
			"Carbon City",
			"Coalborough",
			"Beatnik Gulch",
			"Techbroke Pines",
			"Automoville",
			"Moon Belt",
			"Dream Creek",
			"Levittown",
			"Stellarwell",
			"San Suburbia",
			"Jellyroll Lake",
			"Niftyville",
			"Babyboom Springs",
			"Rocket Beach",
			"East Elviston",
			"Sockhop Gulch",
			"Twist Pines",
			"Gelatin Hills ",
			"Sodaborough",
			"Crockettown",
			"Jitterbug Bay",
			"West Elviston",
			"Hula City",
			"Jukebox Creek",
			"Buick Valley",
			"Beaverdale",
			"San Cadillac",
			"Coppersburg",
			"East Jetson",
			"West Jetson",
			"Calcium Falls",
			"Polkaville",
			"Spacewill",
			"Cosmic Pines",
			"Saucerhead",
			"Lake Primola",
			"Neatotown",
			"Limestone Gulch",
			"Koolaid Springs",
			"Poptart Oaks",
			"Jollywood",
		};
		
		/// <summary>
		/// Base values are applied first, so anything below overrides them. Sprites are replaced
		/// only when graphics is true.
		/// </summary>
		public override void Apply(Values values, bool graphics = true)
		{
			// techValues is read below right after this call, so the base Apply must run first.
			base.Apply(values, graphics);
			
			//launcher calculated by rocket tech value
			values.LauncherBaseCost = techValues.resources[ResourceType.Rocket].baseValue * 100d;
			
			//anything else specific to this planet
			values.graphicAssets = graphicAssets;
			// With eight tabs this sets TechLevelMax to 8, matching the highest value
			// CalculateTechLevel can return.
			TechLevelMax = TechTreeLevels.Count;
			
			//list of resources unlocked from the start
			_resourcesUnlocked = new List<ResourceType>
			{
				ResourceType.RawWood,
				ResourceType.Coal,
				ResourceType.Water,
				ResourceType.CopperOre,
				ResourceType.Quartz
			};

			// When graphics is false, no UI sprites are touched, and only the numeric and list
			// settings above change.
			if(graphics)
			{
				values.uireplace.IntroBG.sprite = graphicAssets.IntroBG;
				values.uireplace.ResetPanelBG.sprite = graphicAssets.ResetPanelBG;
				values.uireplace.WelcomeBackPanelBG.sprite = graphicAssets.WelcomeBackPanelBG;
			
				values.uireplace.TaskButton.sprite= graphicAssets.TaskButton;
				values.uireplace.CreateExtractor.sprite = graphicAssets.spriteExtractor;
				values.uireplace.CreateFactory.sprite = graphicAssets.spriteFactory;
				values.uireplace.CreateSpecial.sprite = graphicAssets.spriteLaunchPad;
				values.uireplace.CreateStation.sprite = graphicAssets.spriteStation;
				// Tracks are shared across planets, so their sprite comes from the common graphic
				// assets rather than this planet's set.
				values.uireplace.CreateTracks.sprite = values.commonGraphicAssets.spriteTracks;
			
				values.uireplace.FabricatorType.sprite = graphicAssets.spriteFabricator;
				values.uireplace.LaunchPadType.sprite = graphicAssets.spriteLaunchPad;
				values.uireplace.WarehouseType.sprite = graphicAssets.spriteWarehouse;
			
				//sprites for item details screen
				values.uireplace.ExtractorBG.sprite = graphicAssets.ExtractorBG;
				// These are the background images for each building's detail screen.
				values.uireplace.FactoryBG.sprite = graphicAssets.FactoryBG;
				values.uireplace.TrainStationBG.sprite = graphicAssets.TrainStationBG;
				values.uireplace.CityBackBG.sprite = graphicAssets.CityBackBG;
				values.uireplace.CityFrontBG.sprite = graphicAssets.CityFrontBG;
				values.uireplace.FabricatorBG.sprite = graphicAssets.FabricatorBG;
				values.uireplace.FabricatorBackBG.sprite = graphicAssets.FabricatorBackBG;
				values.uireplace.LaunchPadBG.sprite = graphicAssets.LaunchPadBG;
				values.uireplace.WarehouseBG.sprite = graphicAssets.WarehouseBG;
				values.uireplace.TrainBG.sprite = graphicAssets.TrainBG;
			
				//sprites for normal screens
				values.uireplace.StationTrain.sprite = graphicAssets.spriteTrainEW;
				values.uireplace.TechExtractor.sprite = graphicAssets.spriteExtractor;
				values.uireplace.CityIcon = graphicAssets.spriteMetropolis;
				values.uireplace.ExtractorIcon = graphicAssets.spriteExtractor;
				values.uireplace.FactoryIcon = graphicAssets.spriteFactory;
				values.uireplace.TrainIcon = graphicAssets.spriteTrainEW;
				values.uireplace.TrainSWNE = graphicAssets.spriteTrainSWNE;
				values.uireplace.StationIcon = graphicAssets.spriteStation;
			}
		}

		/// <summary>
		/// Returns one plus the index of the last tab whose building exists, and 1 when none exist.
		/// The loop never stops early, so a later tab wins even when earlier ones are missing. For
		/// example, with only a CircuitBoard building (index 2), the result is 3. With only a
		/// BasicCircuitBoard building, it is 1, the same as having nothing.
		/// </summary>
		public override int CalculateTechLevel()
		{
			int level = 1;
			for(int i = 0, length = TechTreeLevels.Count; i < length; i++)
			{
				if(HasBuilding(TechTreeLevels[i]))
				{
					level = i + 1;
				}                
			}
			return level;
		}

		public override bool UpdateTechLevel(int techLevel, ResourceType type)
		{
			// Levels of 8 or more are at or past the last tab, so there is no next tab to check.
			if(techLevel >= TechTreeLevels.Count)
			{
				return false;
			}

			int max;
			// The max value returned here is used as a 1-based level, so max-1 indexes
			// TechTreeLevels and must fall from 0 to 7.
			NormalizeTechLevel(techLevel,out max);
			// The result is true only when the given type is the product of that tab.
			return TechTreeLevels[max-1] == type;
		}

		/// <summary>
		/// techLevel is a 0-based tab index here, unlike the 1-based level from CalculateTechLevel.
		/// Index 0 gives the BasicCircuitBoard tab's list. A value outside 0 to 7 throws from the
		/// list indexer.
		/// </summary>
		public override List<ResourceType> TechTreeResources(int techLevel)
		{
			return TechTree[TechTreeLevels[techLevel]];
		}

		/// <summary>
		/// The table has 51 entries: 17 desert, 17 forest and 17 snow. Plain tiles make up 11 of
		/// each 17, so the number of times an entry appears sets its odds.
		/// </summary>
		private static TileType[] HeightTiles = 
		{
			TileType.DesertPlain, TileType.DesertPlain, TileType.DesertPlants, TileType.DesertPlain, TileType.DesertFeatures,
			TileType.DesertPlain, TileType.DesertPlain, TileType.DesertHills, TileType.DesertMountain, TileType.DesertHills,
			TileType.DesertPlain, TileType.DesertPlain, TileType.DesertFeatures, TileType.DesertPlain, TileType.DesertPlants,
			TileType.DesertPlain, TileType.DesertPlain, TileType.ForestPlain, TileType.ForestPlain, TileType.ForestPlants,
			TileType.ForestPlain, TileType.ForestFeatures, TileType.ForestPlain, TileType.ForestPlain, TileType.ForestHills,
			TileType.ForestMountain, TileType.ForestHills, TileType.ForestPlain, TileType.ForestPlain, TileType.ForestFeatures,
			TileType.ForestPlain, TileType.ForestPlants, TileType.ForestPlain, TileType.ForestPlain, TileType.SnowPlain,
			TileType.SnowPlain, TileType.SnowPlants, TileType.SnowPlain, TileType.SnowFeatures, TileType.SnowPlain, 
			TileType.SnowPlain, TileType.SnowHills, TileType.SnowMountain, TileType.SnowHills, TileType.SnowPlain, 
			TileType.SnowPlain, TileType.SnowFeatures, TileType.SnowPlain, TileType.SnowPlants, TileType.SnowPlain, 
			TileType.SnowPlain
		};
		/// <summary>
		/// The same seed, row and column always give the same index, so a map can be rebuilt from
		/// its seed.
		/// </summary>
		public override TileType RandomAreaTileType(int mapSeed, int row, int col)
		{
			// The index from MapNoise.Random must stay below _tilesCount, 51, to be a valid
			// position in the table.
			return HeightTiles[MapNoise.Random(mapSeed, row, col, _tilesCount)];
		}

		public override void CreateResource(Tile tile)
		{
			resourceValues.CreateResource(tile);
		}

		/// <summary>
		/// The player's start tile is always a forest plain.
		/// </summary>
		public override TileType startTileType => TileType.ForestPlain;

		/// <summary>
		/// The tabs come back in the same order used for level numbering, so tab i matches
		/// TechTreeResources(i).
		/// </summary>
		public override List<ResourceType> techTreeTabs
		{
			get { return this.TechTreeLevels; }
		}

		/// <summary>
		/// This draws from the same plain pool that plain tiles use, so each call uses up part of
		/// the current pass.
		/// </summary>
		public override ResourceType GetRandomPlainResource()
		{
			return resourceValues.RandomPlain();
		}

		public override List<ResourceType> rawMaterials
		{
			get { return this._rawMaterials; }
		}
		
		public override List<ResourceType> craftedMaterials
		{
			get { return this._craftedMaterials; }
		}

		public override List<List<ResourceType>> craftedLevels
		{
			get { return this._craftedLevels; }
		}

		public override string[] cityNames
		{
			get
			{
				return CityName;
			}
		}
    }
}
