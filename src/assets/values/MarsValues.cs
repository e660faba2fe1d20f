/*
 * Supplies the Mars map's fixed data and rules to the MapValues base: a weighted terrain table,
 * raw and crafted materials grouped by crafting tier, an eight-step tech tree and colony names.
 * The constructor builds every list once, and the overrides return those same lists rather than
 * copies, so changes made through any getter persist for all callers. Apply calls the base Apply
 * first, then sets the launcher cost and tech level cap, and only when graphics is true swaps the
 * Mars sprites into the shared interface. The tech level is derived from which milestone buildings
 * exist, and TechTreeResources maps a tab index back to the resources listed for it.
 */
using System.Collections.Generic;
using meldenex.data;
using meldenex.data.location;
using meldenex.utils;

namespace meldenex.assets.values {
	public class MarsValues : MapValues {
		/// <summary>
		/// Apply copies this into values every time and, when graphics is true, reads its sprites
		/// directly, so it has to be set before Apply runs with graphics on.
		/// </summary>
		public MarsGraphicAssets graphicAssets; //Assigned in the inspector

		/// <summary>
		/// Always replaced by a new instance in the constructor; tile resource creation and random
		/// plain picks are passed to it.
		/// </summary>
		public MarsResourceValues resourceValues;

		/// <summary>
		/// RandomAreaTileType turns the map seed and tile position into an index into this table.
		/// Duplicates act as weights: BrownPlain fills 9 of the 57 slots while BrownMountains fills
		/// only 1. Adding, removing or reordering entries changes how often each terrain appears
		/// and which tile an existing seed gives at each position.
		/// </summary>
		private static TileType[] HeightTiles = new TileType[] {
			//Brown Planes
			TileType.BrownPlain,
			TileType.BrownPlain,
			TileType.BrownCrater,
			TileType.BrownPlain,
			TileType.BrownPlain,
			TileType.BrownDust,
			TileType.BrownPlain,
			TileType.BrownHills,
			TileType.BrownHills,
			TileType.BrownMountains,
			TileType.BrownHills,
			TileType.BrownHills,
			TileType.BrownPlain,
			TileType.BrownPlain,
			TileType.BrownCrater,
			TileType.BrownPlain,
			TileType.BrownDust,
			TileType.BrownPlain,
			//Dark Red Planes
			TileType.DarkRedPlains,
			TileType.DarkRedPlains,
			TileType.DarkRedCrater,
			TileType.DarkRedPlains,
			TileType.DarkRedPlains,
			TileType.DarkRedStones,
			TileType.DarkRedPlains,
			TileType.DarkRedHills,
			TileType.DarkRedHills,
			TileType.DarkRedMountains,
			TileType.DarkRedHills,
			TileType.DarkRedHills,
			TileType.DarkRedPlains,
			TileType.DarkRedPlains,
			TileType.DarkRedCrater,
			TileType.DarkRedPlains,
			TileType.DarkRedPlains,
			TileType.DarkRedStones,
			TileType.DarkRedPlains,
			TileType.DarkRedPlains,
			//Red Planes
			TileType.RedPlains,
			TileType.RedPlains,
			TileType.RedRocks,
			TileType.RedPlains,
			TileType.RedCrater,
			TileType.RedPlains,
			TileType.RedPlains,
			TileType.RedHills,
			TileType.RedHills,
			TileType.RedMountains,
			TileType.RedHills,
			TileType.RedHills,
			TileType.RedPlains,
			TileType.RedPlains,
			TileType.RedCrater,
			TileType.RedPlains,
			TileType.RedPlains,
			TileType.RedRocks,
			TileType.RedPlains
		};
		/// <summary>
		/// HeightTiles.Length (57), cached once in the constructor and used as the upper bound for
		/// the noise index.
		/// </summary>
		private int _tilesCount;
		private List<ResourceType> _rawMaterials;
		/// <summary>
		/// Crafting tiers from index 0, which holds the same thirteen resources as _rawMaterials,
		/// up to index 8, which holds only the Freighter.
		/// </summary>
		private List<List<ResourceType>> _craftedLevels;
		/// <summary>
		/// Ordered tech milestones: a resource's position here plus one is the tech level it
		/// grants. Reordering it changes CalculateTechLevel, UpdateTechLevel, TechTreeResources and
		/// TechLevelMax (8) together.
		/// </summary>
		private List<ResourceType> TechTreeLevels;
		/// <summary>
		/// Resources listed under each tech tab, keyed by every entry of TechTreeLevels, with each
		/// list ending in its own key. A milestone added to TechTreeLevels without a key here makes
		/// TechTreeResources throw KeyNotFoundException.
		/// </summary>
		private Dictionary<ResourceType, List<ResourceType>> TechTree;
		/// <summary>
		/// Flat list of all non-raw resources in tier order, starting with Water and ending with
		/// the Freighter.
		/// </summary>
		private List<ResourceType> _craftedMaterials;
		/// <summary>
		/// Fifty colony names. cityNames returns this same public array, so an edit made through
		/// either one is seen by the other.
		/// </summary>
		public string[] CityName;

		/// <summary>
		/// Builds every table on construction; HeightTiles is static, so the only thing read from
		/// it here is its length.
		/// </summary>
		public MarsValues() {
			resourceValues = new MarsResourceValues();
			_tilesCount = HeightTiles.Length;
			_rawMaterials = new List<ResourceType>()
			{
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
					ResourceType.Sulfur,
			};

			_craftedLevels = new List<List<ResourceType>>()
			{
					new List<ResourceType>()
					{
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
							ResourceType.Sulfur,
					},

					new List<ResourceType>()
					{
							ResourceType.Water,
							ResourceType.Cyanobacteria,
							ResourceType.ChlorineGas,
							ResourceType.Chloride,
							ResourceType.Hydrogen,
							ResourceType.GoldFoil,
							ResourceType.CarbonMonoxide,
							ResourceType.LeadPlates,
							ResourceType.SulfuricAcid,
							ResourceType.LithiumPlates,
							ResourceType.Methanol,
					},

					new List<ResourceType>()
					{
							ResourceType.Biopolymers,
							ResourceType.PrintingSand3D,
							ResourceType.Dichloromethane,
							ResourceType.HydrogenChloride,
							ResourceType.Oxygen,
							ResourceType.LiSBattery,
							ResourceType.CopperPlates,
					},

					new List<ResourceType>()
					{
							ResourceType.PrintingInk3D,
							ResourceType.LiquidCopper,
							ResourceType.Silicone,
							ResourceType.CalciumChloride,
							ResourceType.IronPlates,
							ResourceType.TinPlates,
							ResourceType.HydrogenPeroxide,
					},

					new List<ResourceType>()
					{
							ResourceType.PrintedCircuitBoard,
							ResourceType.PrintedTubes,
							ResourceType.LiquidTinCopper,
							ResourceType.SteelPlates,
							ResourceType.HTPRocketFuel,
					},

					new List<ResourceType>()
					{
							ResourceType.PrintedElectronicComponents,
							ResourceType.Plating,
							ResourceType.RobotCasing,
							ResourceType.HTPRocketEngine,
					},

					new List<ResourceType>()
					{
							ResourceType.RoboticParts,
							ResourceType.PrintedElectronicBoard,
							ResourceType.BuildBots,
							ResourceType.FreighterCockpit,
							ResourceType.SpaceStationComponents
					},

					new List<ResourceType>()
					{
							ResourceType.FreighterUpper,
							ResourceType.FreighterLower,
					},

					new List<ResourceType>()
					{
							ResourceType.Freighter,
					}

			};
			TechTreeLevels = new List<ResourceType>()
			{
					ResourceType.PrintedCircuitBoard,
					ResourceType.PrintedElectronicComponents,
					ResourceType.RoboticParts,
					ResourceType.HTPRocketEngine,
					ResourceType.BuildBots,
					ResourceType.SpaceStationComponents,
					ResourceType.FreighterCockpit,
					ResourceType.Freighter,
			};

			// Later tabs repeat earlier milestones as inputs: RoboticParts lists
			// PrintedElectronicComponents, BuildBots lists RoboticParts, and Freighter lists the
			// FreighterCockpit, SpaceStationComponents, BuildBots and HTPRocketEngine milestones.
			// This chains the tabs together.
			TechTree = new Dictionary<ResourceType, List<ResourceType>>() {

					{
							ResourceType.PrintedCircuitBoard,
							new List<ResourceType>() {
									ResourceType.Dust,
									ResourceType.Ice,
									ResourceType.Methane,
									ResourceType.CarbonDioxide,
									ResourceType.CopperOre,
									ResourceType.Water,
									ResourceType.Cyanobacteria,
									ResourceType.ChlorineGas,
									ResourceType.Hydrogen,
									ResourceType.CarbonMonoxide,
									ResourceType.CopperPlates,
									ResourceType.PrintingSand3D,
									ResourceType.Biopolymers,
									ResourceType.Dichloromethane,
									ResourceType.LiquidCopper,
									ResourceType.PrintingInk3D,
									ResourceType.PrintedCircuitBoard,
							}
					},
					{
							ResourceType.PrintedElectronicComponents,
							new List<ResourceType>() {
									ResourceType.Quartz,
									ResourceType.Ice,
									ResourceType.CarbonDioxide,
									ResourceType.CopperOre,
									ResourceType.Limestone,
									ResourceType.TinOre,
									ResourceType.PrintingInk3D,
									ResourceType.Water,
									ResourceType.Chloride,
									ResourceType.Hydrogen,
									ResourceType.CarbonMonoxide,
									ResourceType.CopperPlates,
									ResourceType.Cyanobacteria,
									ResourceType.HydrogenChloride,
									ResourceType.CalciumChloride,
									ResourceType.TinPlates,
									ResourceType.Silicone,
									ResourceType.Oxygen,
									ResourceType.PrintedTubes,
									ResourceType.LiquidTinCopper,
									ResourceType.PrintedElectronicComponents,
							}
					},
					{
							ResourceType.RoboticParts,
							new List<ResourceType>() {
									ResourceType.Dust,
									ResourceType.Ice,
									ResourceType.Methane,

									ResourceType.PrintedElectronicComponents,

									ResourceType.Water,
									ResourceType.Cyanobacteria,
									ResourceType.ChlorineGas,
									ResourceType.PrintingSand3D,
									ResourceType.Biopolymers,
									ResourceType.Dichloromethane,
									ResourceType.PrintingInk3D,
									ResourceType.RoboticParts,
							}
					},
					{
							ResourceType.HTPRocketEngine,
							new List<ResourceType>() {
									ResourceType.Lithium,
									ResourceType.Sulfur,
									ResourceType.Ice,
									ResourceType.CarbonDioxide,

									ResourceType.SulfuricAcid,
									ResourceType.LithiumPlates,

									ResourceType.Water,
									ResourceType.Methanol,
									ResourceType.LiSBattery,
									ResourceType.Cyanobacteria,
									ResourceType.CarbonMonoxide,
									ResourceType.HydrogenPeroxide,
									ResourceType.Oxygen,
									ResourceType.HTPRocketFuel,
									ResourceType.HTPRocketEngine,
							}
					},
					{
							ResourceType.BuildBots,
							new List<ResourceType>() {
									ResourceType.Quartz,
									ResourceType.Ice,
									ResourceType.CarbonDioxide,
									ResourceType.IronOre,
									ResourceType.Limestone,
									ResourceType.GalenaOre,

									ResourceType.RoboticParts,

									ResourceType.Water,
									ResourceType.Hydrogen,
									ResourceType.CarbonMonoxide,
									ResourceType.IronPlates,
									ResourceType.LeadPlates,
									ResourceType.Cyanobacteria,
									ResourceType.Silicone,
									ResourceType.Oxygen,
									ResourceType.SteelPlates,

									ResourceType.RobotCasing,
									ResourceType.BuildBots,

							}
					},
					{
							ResourceType.SpaceStationComponents,
							new List<ResourceType>() {
									ResourceType.Gold,
									ResourceType.Quartz,
									ResourceType.Ice,
									ResourceType.CarbonDioxide,
									ResourceType.IronOre,
									ResourceType.PrintedCircuitBoard,
									ResourceType.PrintedElectronicComponents,
									ResourceType.Water,
									ResourceType.Hydrogen,
									ResourceType.CarbonMonoxide,
									ResourceType.IronPlates,
									ResourceType.Cyanobacteria,
									ResourceType.GoldFoil,
									ResourceType.Silicone,
									ResourceType.Oxygen,
									ResourceType.PrintedElectronicBoard,
									ResourceType.Plating,
									ResourceType.SteelPlates,

									ResourceType.SpaceStationComponents,
							}
					},
					{
							ResourceType.FreighterCockpit,
							new List<ResourceType>() {
									ResourceType.Limestone,
									ResourceType.GalenaOre,
									ResourceType.PrintedCircuitBoard,
									ResourceType.PrintedElectronicComponents,
									ResourceType.LeadPlates,
									ResourceType.PrintedElectronicBoard,
									ResourceType.FreighterCockpit,
							}
					},

					{
							ResourceType.Freighter,
							new List<ResourceType>() {
									ResourceType.FreighterCockpit,
									ResourceType.SpaceStationComponents,
									ResourceType.BuildBots,
									ResourceType.HTPRocketEngine,
									ResourceType.FreighterUpper,
									ResourceType.FreighterLower,
									ResourceType.Freighter,
							}
					}

			};

			_craftedMaterials = new List<ResourceType>()
			{
					ResourceType.Water,
					ResourceType.Cyanobacteria,
					ResourceType.ChlorineGas,
					ResourceType.Chloride,
					ResourceType.Hydrogen,
					ResourceType.GoldFoil,
					ResourceType.CarbonMonoxide,
					ResourceType.LeadPlates,
					ResourceType.SulfuricAcid,
					ResourceType.LithiumPlates,
					ResourceType.Methanol,
					ResourceType.Biopolymers,
					ResourceType.PrintingSand3D,
					ResourceType.Dichloromethane,
					ResourceType.HydrogenChloride,
					ResourceType.Oxygen,
					ResourceType.LiSBattery,
					ResourceType.CopperPlates,
					ResourceType.PrintingInk3D,
					ResourceType.LiquidCopper,
					ResourceType.Silicone,
					ResourceType.CalciumChloride,
					ResourceType.IronPlates,
					ResourceType.TinPlates,
					ResourceType.HydrogenPeroxide,
					ResourceType.PrintedCircuitBoard,
					ResourceType.PrintedTubes,
					ResourceType.LiquidTinCopper,
					ResourceType.SteelPlates,
					ResourceType.HTPRocketFuel,
					ResourceType.PrintedElectronicComponents,
					ResourceType.Plating,
					ResourceType.RobotCasing,
					ResourceType.HTPRocketEngine,
					ResourceType.RoboticParts,
					ResourceType.PrintedElectronicBoard,
					ResourceType.BuildBots,
					ResourceType.FreighterCockpit,
					ResourceType.SpaceStationComponents,
					ResourceType.FreighterUpper,
					ResourceType.FreighterLower,
					ResourceType.Freighter,
			};

			CityName = new string[]
			{
			 "Olympus Mons",
 "Elysium Mons",
 "Amazonian Plain",
 "Mariner Valley",
 "Utopia Planitia",
 "Mare Sirenum ",
 "Aurorae Sinus",
 "Planum Boreum",
 "Planum Australe",
 "Tharsis Rise",
 "Tempe Terra ",
 "Arabia Terra",
 "Arcadia",
 "Diacria",
 "Hesperia Plain",
 "Ismenius Lacus",
 "Casius",
 "Cebrenia",
 "Lunae Palus",
 "Oxia Palus",
 "Syrtis Major",
 "Memnonia",
 "Phoenicis Lacus",
 "Iapygia",
 "Mare Tyrrhenum",
 "Aeolis",
 "Phaethontis",
 "Thaumasia",
 "Argyre",
 "Noachis",
 "Hellas",
 "Eridania",
 "Mare Australe",
 "Mare Acidalium",
 "Coprates",
 "Margaritifer Sinus",
 "Sinus Sabaeus",
 "Red Rock",
 "Nickel Beach",
 "Craterville",
 "Twin Cockpits",
 "Iron Springs",
 "Invaderdale",
 "Terrestrial Falls",
 "Orbit Oaks",
 "Redboro",
 "Giantsburg",
 "San Astro",
 "East Duston",
 "West Duston"
			};
		}

		/// <summary>
		/// The launcher cost is 100 times the Freighter's base value from techValues, so a base
		/// value of 250 gives 25000. TechLevelMax becomes the milestone count, 8.
		/// </summary>
		public override void Apply(Values values, bool graphics = true) {
			base.Apply(values, graphics);
			values.LauncherBaseCost = techValues.resources[ResourceType.Freighter].baseValue * 100d;
			values.graphicAssets = graphicAssets;
			TechLevelMax = TechTreeLevels.Count;
			// With graphics false only the data fields above change, and the interface keeps
			// whatever sprites it already had.
			if(graphics) {
				// This icon comes from the global game's commonGraphicAssets and not from the
				// values argument, unlike CreateTracks below.
				values.uireplace.SpecialIcon.sprite = meldenex.control.GameControl.game.values.commonGraphicAssets.spriteColonists;

				values.uireplace.IntroBG.sprite = graphicAssets.IntroBG;
				values.uireplace.ResetPanelBG.sprite = graphicAssets.ResetPanelBG;
				values.uireplace.WelcomeBackPanelBG.sprite = graphicAssets.WelcomeBackPanelBG;
				values.uireplace.TaskButton.sprite = graphicAssets.TaskButton;

				// The Create, Type and BG lines set the sprite shown on existing interface images.
				values.uireplace.CreateExtractor.sprite = graphicAssets.spriteExtractor;
				values.uireplace.CreateFactory.sprite = graphicAssets.spriteFactory;
				values.uireplace.CreateSpecial.sprite = graphicAssets.spriteLaunchPad;
				values.uireplace.CreateStation.sprite = graphicAssets.spriteStation;
				values.uireplace.CreateTracks.sprite = values.commonGraphicAssets.spriteTracks;
				values.uireplace.FabricatorType.sprite = graphicAssets.spriteFabricator;
				values.uireplace.LaunchPadType.sprite = graphicAssets.spriteLaunchPad;
				values.uireplace.WarehouseType.sprite = graphicAssets.spriteWarehouse;

				values.uireplace.ExtractorBG.sprite = graphicAssets.ExtractorBG;
				values.uireplace.FactoryBG.sprite = graphicAssets.FactoryBG;
				values.uireplace.TrainStationBG.sprite = graphicAssets.TrainStationBG;

				values.uireplace.CityBackBG.sprite = graphicAssets.CityBackBG;
				values.uireplace.CityFrontBG.sprite = graphicAssets.CityFrontBG;
				values.uireplace.FabricatorBG.sprite = graphicAssets.FabricatorBG;
				values.uireplace.FabricatorBackBG.sprite = graphicAssets.FabricatorBackBG;
				values.uireplace.LaunchPadBG.sprite = graphicAssets.LaunchPadBG;
				values.uireplace.WarehouseBG.sprite = graphicAssets.WarehouseBG;
				values.uireplace.TrainBG.sprite = graphicAssets.TrainBG;

				values.uireplace.StationTrain.sprite = graphicAssets.spriteTrainEW;
				values.uireplace.TechExtractor.sprite = graphicAssets.spriteExtractor;
				// From here the sprites are only stored in uireplace fields for other code to use;
				// no image is changed.
				values.uireplace.CityIcon = graphicAssets.spriteMetropolis;
				values.uireplace.ExtractorIcon = graphicAssets.spriteExtractor;
				values.uireplace.FactoryIcon = graphicAssets.spriteFactory;
				values.uireplace.TrainIcon = graphicAssets.spriteTrainEW;
				values.uireplace.TrainSWNE = graphicAssets.spriteTrainSWNE;
				values.uireplace.StationIcon = graphicAssets.spriteStation;
			}

		}

		/// <summary>
		/// Checks every milestone and keeps the last one whose building exists, so gaps don't
		/// matter: with only PrintedCircuitBoard (i 0) and RoboticParts (i 2) built, the result is
		/// 3. With nothing built it returns 1, the same as having only the first milestone.
		/// </summary>
		public override int CalculateTechLevel() {
			int level = 1;
			int max = TechTreeLevels.Count;
			for(var i = 0; i < max; i++) {
				if(HasBuilding(TechTreeLevels[i])) {
					level = i + 1;
				}
			}
			return level;
		}

		/// <summary>
		/// Levels 8 and above return false at once. Otherwise the level is treated as 1-based after
		/// NormalizeTechLevel. For level 2, if it is left unchanged, the check reads
		/// TechTreeLevels[1], so the result is true only for PrintedElectronicComponents.
		/// </summary>
		public override bool UpdateTechLevel(int techLevel, ResourceType type) {
			if(techLevel >= TechTreeLevels.Count) return false;
			NormalizeTechLevel(techLevel, out techLevel);
			return TechTreeLevels[techLevel - 1] == type;
		}

		/// <summary>
		/// Unlike UpdateTechLevel, techLevel is a 0-based index here: 0 gives the
		/// PrintedCircuitBoard tab and 7 the Freighter tab. Values outside 0 to 7 throw
		/// ArgumentOutOfRangeException.
		/// </summary>
		public override List<ResourceType> TechTreeResources(int techLevel) {
			return TechTree[TechTreeLevels[techLevel]];
		}

		/// <summary>
		/// MapNoise.Random is bounded by _tilesCount, and its index is mapped onto HeightTiles, so
		/// the weights in the table decide the terrain mix.
		/// </summary>
		public override TileType RandomAreaTileType(int mapSeed, int row, int col) {
			return HeightTiles[MapNoise.Random(mapSeed, row, col, _tilesCount)];
		}

		/// <summary>
		/// New maps start on RedPlains, a type that also appears in the red third of HeightTiles.
		/// </summary>
		public override TileType startTileType {
			get { return TileType.RedPlains; }
		}

		/// <summary>
		/// Returns TechTreeLevels itself, so the tabs appear in milestone order, and any change to
		/// this list also changes the tech levels.
		/// </summary>
		public override List<ResourceType> techTreeTabs {
			get { return TechTreeLevels; }
		}

		public override void CreateResource(Tile tile) {
			resourceValues.CreateResource(tile);
		}

		public override ResourceType GetRandomPlainResource() {
			return resourceValues.RandomPlain();
		}



		/// <summary>
		/// This getter and the three below hand out the internal collections themselves, not
		/// copies.
		/// </summary>
		public override List<ResourceType> rawMaterials {
			get { return _rawMaterials; }
		}

		public override List<ResourceType> craftedMaterials {
			get { return _craftedMaterials; }
		}

		public override List<List<ResourceType>> craftedLevels {
			get { return _craftedLevels; }
		}

		public override string[] cityNames {
			get {
				return CityName;
			}
		}
	}
}
