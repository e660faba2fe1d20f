/*
 * Defines the asteroid map's rules: tile-type weights, the raw and crafted resource tiers, the
 * tech tree that unlocks buildings, the starting resources and city names. The constructor builds
 * every list once. Apply pushes costs, the unlocked set and, when graphics is true, sprites into a
 * shared Values object. Tech level is the 1-based position in TechTreeLevels of the furthest
 * building owned, and TechTree maps each of those entries to the resources it covers. Resource
 * dealing is delegated to an AsteroidResourceValues instance held by this object.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using meldenex.data;
using meldenex.data.location;
using meldenex.control;
using meldenex.utils;

namespace meldenex.assets.values {
    public class AsteroidValues : MapValues {
        /// <summary>
        /// This is assigned from outside; Apply passes it to values.graphicAssets and reads UI
        /// sprites from it.
        /// </summary>
        public AsteroidGraphicAssets graphicAssets;
        public AsteroidResourceValues resourceValues;

        private List<ResourceType> _rawMaterials;
        private List<List<ResourceType>> _craftedLevels;
        private List<ResourceType> TechTreeLevels;
        private Dictionary<ResourceType, List<ResourceType>> TechTree;
        private List<ResourceType> _craftedMaterials;
        public string[] CityName;

        public AsteroidValues() {
            // Built here rather than assigned, so each AsteroidValues owns one dealer, and its
            // shuffled rounds continue across all CreateResource and GetRandomPlainResource calls.
            resourceValues = new AsteroidResourceValues();
            // HeightTiles is static and initialised before any instance constructor runs, so its
            // length, 19, is available here.
            _tilesCount = HeightTiles.Length;

            _rawMaterials = new List<ResourceType>(new[] {
                ResourceType.Hydroxyl, ResourceType.CarbonDioxide, ResourceType.Quartz, ResourceType.Graphite,
                ResourceType.Nickel, ResourceType.Limestone, ResourceType.TinOre, ResourceType.IronOre, ResourceType.AsteroidSoil, ResourceType.Nitrogen,
                ResourceType.Bromellite, ResourceType.GalenaOre, ResourceType.Lithium, ResourceType.Uranium, ResourceType.Gold });

            // There are eight tiers. Index 0 repeats the 15 raw materials, indices 1 to 7 hold
            // crafted goods, and the last tier holds only GenerationShip.
            _craftedLevels = new List<List<ResourceType>>(new[] {
                new List<ResourceType>(new[] {
                ResourceType.Hydroxyl, ResourceType.CarbonDioxide, ResourceType.Quartz, ResourceType.Graphite,
                ResourceType.Nickel, ResourceType.Limestone, ResourceType.TinOre, ResourceType.IronOre, ResourceType.AsteroidSoil, ResourceType.Nitrogen,
                ResourceType.Bromellite, ResourceType.GalenaOre, ResourceType.Lithium, ResourceType.Uranium, ResourceType.Gold }),

                new List<ResourceType>(new[] {
                ResourceType.Water, ResourceType.CarbonMonoxide, ResourceType.IronPlates, ResourceType.Cyanobacteria,
                ResourceType.Glucose, ResourceType.Hydrogen, ResourceType.Chloride, ResourceType.Ammonia, ResourceType.GoldFoil }),

                new List<ResourceType>(new[] {
                ResourceType.Graphene, ResourceType.Biopolymers, ResourceType.GrapheneDispersion, ResourceType.Oxygen,
                ResourceType.HydrogenChloride, ResourceType.NickelPlates, ResourceType.FertilisedSoil, ResourceType.AirSupply,
                ResourceType.Plutonium, ResourceType.LithiumDeuteride, ResourceType.LeadPlates }),

                new List<ResourceType>(new[] {
                ResourceType.Ethanol, ResourceType.GraphenePrintingInk, ResourceType.Silicone, ResourceType.GrapheneNanotubes,
                ResourceType.CalciumChloride, ResourceType.TinPlates, ResourceType.BerylliumOxide, ResourceType.TriggerDevice, ResourceType.Fiberglass, ResourceType.SteelPlates }),

                new List<ResourceType>(new[] {
                ResourceType.GrapheneCircuitBoard, ResourceType.NanoElectronics, ResourceType.LifeSupportSystem, ResourceType.ArtificialEcosystem,
                ResourceType.PulseUnitCasing, ResourceType.NuclearDevice, ResourceType.PusherPlate, ResourceType.NanoElectronicBoard,
                ResourceType.PropulsionModule, ResourceType.BiosphereCasing, ResourceType.ProtectiveShielding, ResourceType.ControlCenterUnits }),

                new List<ResourceType>(new[] {
                ResourceType.PulseUnits, ResourceType.OrionEngine, ResourceType.Biosphere, ResourceType.Bridge }),

                new List<ResourceType>(new[] {
                ResourceType.GenerationShipLower, ResourceType.GenerationShipUpper}),

                new List<ResourceType>(new[] {
                ResourceType.GenerationShip})

            });

            // COMMENT: A level will have buildings, the order in the list is relevant for unlock the buildings
            TechTreeLevels = new List<ResourceType>(new[] {
                ResourceType.GrapheneCircuitBoard, 
                ResourceType.NanoElectronics, 
                ResourceType.ArtificialEcosystem,
                ResourceType.PulseUnits, 
                ResourceType.OrionEngine, 
                ResourceType.Biosphere, 
                ResourceType.Bridge,
                ResourceType.GenerationShip
            });

            // Every entry of TechTreeLevels is a key here, so looking up TechTree with any index
            // from 0 to 7 finds a list. Each list ends with its own key resource.
            TechTree = new Dictionary<ResourceType, List<ResourceType>>(){
                { ResourceType.GrapheneCircuitBoard, new List<ResourceType>(new []{
                    ResourceType.Hydroxyl, ResourceType.Water, ResourceType.Cyanobacteria, ResourceType.Hydrogen, ResourceType.CarbonDioxide, ResourceType.CarbonMonoxide, ResourceType.Oxygen, ResourceType.Graphite, ResourceType.Glucose,
                    ResourceType.Graphene, ResourceType.Biopolymers, ResourceType.GrapheneDispersion,
                    ResourceType.Ethanol, ResourceType.GraphenePrintingInk, ResourceType.Quartz, ResourceType.Silicone,
                    ResourceType.GrapheneCircuitBoard})
                },

                { ResourceType.NanoElectronics, new List<ResourceType>(new []{
                    ResourceType.Nickel, ResourceType.Chloride, ResourceType.Limestone, ResourceType.NickelPlates, ResourceType.TinOre, ResourceType.HydrogenChloride,
                    ResourceType.CalciumChloride, ResourceType.GrapheneNanotubes, ResourceType.TinPlates, 
                    ResourceType.NanoElectronics})
                },

                { ResourceType.ArtificialEcosystem, new List<ResourceType>(new []{
                    ResourceType.Nitrogen, ResourceType.Ammonia, ResourceType.AsteroidSoil, ResourceType.FertilisedSoil, ResourceType.AirSupply,
                    ResourceType.LifeSupportSystem, ResourceType.ArtificialEcosystem })
                },

                { ResourceType.PulseUnits, new List<ResourceType>(new []{
                    ResourceType.Bromellite, ResourceType.BerylliumOxide, ResourceType.GalenaOre, ResourceType.LeadPlates, ResourceType.Lithium, ResourceType.LithiumDeuteride, ResourceType.Uranium, ResourceType.Plutonium, ResourceType.TriggerDevice, ResourceType.NuclearDevice,
                    ResourceType.PulseUnitCasing, ResourceType.PulseUnits})
                },

                { ResourceType.OrionEngine, new List<ResourceType>(new []{
                    ResourceType.IronOre, ResourceType.IronPlates, ResourceType.Fiberglass, ResourceType.SteelPlates, ResourceType.PusherPlate, ResourceType.NanoElectronicBoard, ResourceType.PropulsionModule,
                    ResourceType.OrionEngine})
                },

                { ResourceType.Biosphere, new List<ResourceType>(new []{
                    ResourceType.BiosphereCasing,
                    ResourceType.Biosphere})
                },

                { ResourceType.Bridge, new List<ResourceType>(new []{
                    ResourceType.Gold, ResourceType.GoldFoil, ResourceType.ProtectiveShielding, ResourceType.ControlCenterUnits,
                    ResourceType.Bridge})
                },

                { ResourceType.GenerationShip, new List<ResourceType>(new []{
                    ResourceType.GenerationShipLower, ResourceType.GenerationShipUpper,
                    ResourceType.GenerationShip})
                },

            };

            // This has the same 49 entries as tiers 1 to 7 of _craftedLevels, in the same order,
            // flattened into one list.
            _craftedMaterials = new List<ResourceType>(new[] {
                ResourceType.Water, ResourceType.CarbonMonoxide, ResourceType.IronPlates, ResourceType.Cyanobacteria,
                ResourceType.Glucose, ResourceType.Hydrogen, ResourceType.Chloride, ResourceType.Ammonia, ResourceType.GoldFoil,
                ResourceType.Graphene, ResourceType.Biopolymers, ResourceType.GrapheneDispersion, ResourceType.Oxygen,
                ResourceType.HydrogenChloride, ResourceType.NickelPlates, ResourceType.FertilisedSoil,
                ResourceType.AirSupply, ResourceType.Plutonium, ResourceType.LithiumDeuteride, ResourceType.LeadPlates,
                ResourceType.Ethanol, ResourceType.GraphenePrintingInk, ResourceType.Silicone, ResourceType.GrapheneNanotubes,
                ResourceType.CalciumChloride, ResourceType.TinPlates, ResourceType.BerylliumOxide, ResourceType.TriggerDevice,
                ResourceType.Fiberglass, ResourceType.SteelPlates, ResourceType.GrapheneCircuitBoard, ResourceType.NanoElectronics,
                ResourceType.LifeSupportSystem, ResourceType.ArtificialEcosystem, ResourceType.PulseUnitCasing, ResourceType.NuclearDevice,
                ResourceType.PusherPlate, ResourceType.NanoElectronicBoard, ResourceType.PropulsionModule, ResourceType.BiosphereCasing,
                ResourceType.ProtectiveShielding, ResourceType.ControlCenterUnits, ResourceType.PulseUnits, ResourceType.OrionEngine,
                ResourceType.Biosphere, ResourceType.Bridge,
                ResourceType.GenerationShipLower, ResourceType.GenerationShipUpper, ResourceType.GenerationShip
            });

            // These 50 names are exposed through cityNames. The field is public, so other code can
            // also replace it directly.
            CityName = new [] { "Eureka", "Ceres", "Vesta", "Pallas", "Juno", "Astraea", "Apollos City",
                "Amors Springs", "Atens Town", "Hidalgo", "Albion", "Ursula", "Iris", "Nemesis", "Europa",
                "Toutatis", "Itokawa", "Icarus", "Shaposhnikov", "Tolkien", "Metis", "Interamnia", "Chiron", "Phobosburg", "Deimosburg"
                , "Antimatterville", "Milky Rock", "Twin Dippers", "Dwarfdale", "Celestial Falls", "Planetoid Creek", "New Novaton", "Heavenly Bay", "Nebula Gulch", "Rockbeck", "Supernoville", "Pulsar Corners", "Mineral Hills", "Doris", "Palma Beach"
                , "Herculina", "Eros Falls", "Kleopatra Rocks", "Albert Rocks", "Elst-Pizarro", "Adalberta", "Zhongguo", "Adelaide", "Ida Town", "Brucia" };
        }

        /// <summary>
        /// Repeated entries weight the draw in RandomAreaTileType. Out of 19 slots, 9 are void, 6
        /// green, 2 red and 2 blue. With an evenly spread index, roughly half the area tiles come
        /// out void.
        /// </summary>
        private static TileType[] HeightTiles = new TileType[] {
            TileType.AsteroidVoid, TileType.AsteroidVoid,
            TileType.AsteroidGreen, TileType.AsteroidRed, TileType.AsteroidGreen,
            TileType.AsteroidVoid,
            TileType.AsteroidVoid,
            TileType.AsteroidVoid,
            TileType.AsteroidVoid,
            TileType.AsteroidVoid, TileType.AsteroidGreen, TileType.AsteroidBlue,
            TileType.AsteroidRed, TileType.AsteroidGreen, TileType.AsteroidVoid,
            TileType.AsteroidVoid,
            TileType.AsteroidGreen, TileType.AsteroidBlue, TileType.AsteroidGreen
        };

        private int _tilesCount;

        public override void Apply(Values values, bool graphics = true) {
            // The base runs first, so every assignment below takes precedence over anything the
            // base wrote to the same fields.
            base.Apply(values, graphics);

            // The launcher cost is 100 times the GenerationShip base value. For example, a base
            // value of 5 gives 500.
            values.LauncherBaseCost = techValues.resources[ResourceType.GenerationShip].baseValue * 100d;
            values.graphicAssets = graphicAssets;

            // There are eight tabs, so the maximum tech level is 8.
            TechLevelMax = TechTreeLevels.Count;

            // This is rebuilt on every Apply, so the unlocked set always restarts at these four
            // raws. All four belong to the GrapheneCircuitBoard branch of TechTree.
            _resourcesUnlocked = new List<ResourceType> {
                ResourceType.Hydroxyl, ResourceType.Graphite, ResourceType.CarbonDioxide, ResourceType.Quartz
            };

            // With graphics false, only the game data above is applied. graphicAssets is still
            // handed to values, but no UI sprite is touched.
            if (graphics) {
                values.uireplace.SpecialIcon.sprite = GameControl.game.values.commonGraphicAssets.spriteBuildBots;

                values.uireplace.IntroBG.sprite = graphicAssets.IntroBG;
                values.uireplace.ResetPanelBG.sprite = graphicAssets.ResetPanelBG;
                values.uireplace.WelcomeBackPanelBG.sprite = graphicAssets.WelcomeBackPanelBG;

                values.uireplace.TaskButton.sprite = graphicAssets.TaskButton;

                values.uireplace.CreateExtractor.sprite = graphicAssets.spriteExtractor;
                values.uireplace.CreateFactory.sprite   = graphicAssets.spriteFactory;
                values.uireplace.CreateSpecial.sprite   = graphicAssets.spriteLaunchPad;
                values.uireplace.CreateStation.sprite   = graphicAssets.spriteStation;
                values.uireplace.CreateTracks.sprite    = values.commonGraphicAssets.spriteTracks;

                values.uireplace.FabricatorType.sprite = graphicAssets.spriteFabricator;
                values.uireplace.LaunchPadType.sprite  = graphicAssets.spriteLaunchPad;
                values.uireplace.WarehouseType.sprite  = graphicAssets.spriteWarehouse;

                values.uireplace.ExtractorBG.sprite = graphicAssets.ExtractorBG;
                values.uireplace.FactoryBG.sprite   = graphicAssets.FactoryBG;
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

                // Unlike the .sprite assignments above, these slots take the Sprite itself.
                values.uireplace.CityIcon = graphicAssets.spriteMetropolis;
                values.uireplace.ExtractorIcon = graphicAssets.spriteExtractor;
                values.uireplace.FactoryIcon   = graphicAssets.spriteFactory;
                values.uireplace.TrainIcon     = graphicAssets.spriteTrainEW;
                values.uireplace.TrainSWNE     = graphicAssets.spriteTrainSWNE;
                values.uireplace.StationIcon   = graphicAssets.spriteStation;

            }
        }

        public override int CalculateTechLevel() {
            // The level starts at 1, so it stays 1 when no tech building is owned.
            var techLevel = 1;

            // The loop does not stop at a gap, so the highest owned index wins. Owning only the
            // PulseUnits building, at index 3, gives a level of 4 even though the three earlier
            // ones are missing.
            for(int i = 0, max = TechTreeLevels.Count; i < max; i++) {
                if (HasBuilding(TechTreeLevels[i])) {
                    techLevel = i + 1;
                }
            }

            return techLevel;
        }

        public override bool UpdateTechLevel(int techLevel, ResourceType type) {
            // Levels of 8 or more return false before any lookup, so the last entry,
            // GenerationShip, is never matched here.
            if (techLevel >= TechTreeLevels.Count) {
                return false;
            }

            // The list is indexed with techLevel minus 1 after normalising. If normalising leaves
            // a level of 2 unchanged, type is compared with NanoElectronics.
            NormalizeTechLevel(techLevel, out techLevel);
            return TechTreeLevels[techLevel - 1] == type;
        }

        /// <summary>
        /// techLevel indexes TechTreeLevels directly, without subtracting 1. An argument of 0
        /// returns the GrapheneCircuitBoard list and 7 returns the GenerationShip list.
        /// </summary>
        public override List<ResourceType> TechTreeResources(int techLevel) { return TechTree[TechTreeLevels[techLevel]]; }

        /// <summary>
        /// The index from MapNoise.Random2 is bounded by _tilesCount, so it stays within
        /// HeightTiles, and the repeated entries set how often each colour appears.
        /// </summary>
        public override TileType RandomAreaTileType(int mapSeed, int row, int col) { return HeightTiles[MapNoise.Random2(mapSeed, row, col, _tilesCount)]; }

        public override TileType startTileType { get { return TileType.ForestPlain; } }

        public override List<ResourceType> techTreeTabs { get { return TechTreeLevels; } }

        /// <summary>
        /// Both this and GetRandomPlainResource share resourceValues, so plain draws and colour
        /// draws keep separate lists but share the dealer's lifetime.
        /// </summary>
        public override void CreateResource(Tile tile) { resourceValues.CreateResource(tile); }

        public override ResourceType GetRandomPlainResource() { return resourceValues.RandomPlain(); }

        public override List<ResourceType> rawMaterials { get { return _rawMaterials; } }
        public override List<ResourceType> craftedMaterials { get { return _craftedMaterials; } }
        public override List<List<ResourceType>> craftedLevels { get { return _craftedLevels; } }

        public override string[] cityNames { get { return CityName; } }
    }
}
