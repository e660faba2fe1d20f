/*
 * Maps each ResourceType value to an icon sprite through a MonoBehaviour whose public Sprite slots
 * are filled in the Unity Inspector. ResolveType is the only logic: a switch with one case per
 * enum value that returns the matching slot directly. The component keeps no state besides those
 * slots, so callers only need a reference to the scene object holding it. Adding a resource takes
 * three steps that must all be done together: declare a field, add a case, and assign the sprite
 * on the component in the editor.
 */
using UnityEngine;
using meldenex.data;
using meldenex.data.location;

namespace meldenex.assets.values
{
    /// <summary>
    /// Being a MonoBehaviour, it must sit on a GameObject in a scene or prefab, and the sprites
    /// live in that object's serialized data rather than in code.
    /// </summary>
    public class ResourceTypeIconAssets : MonoBehaviour
    {
        #region Public Sprites
        /// <summary>
        /// Sprites for the first set of resource types; their declaration order has no effect on
        /// lookup, since each case names its field directly.
        /// </summary>
        public Sprite BasicCircuitBoard;
        public Sprite BasicElectronicBoard;
        public Sprite BasicElectronicComponents;
        public Sprite CalciumChloride;
        public Sprite Carbon;
        public Sprite Chloride;
        public Sprite CircuitBoard;
        public Sprite CircuitPanels;
        public Sprite Coal;
        public Sprite Cockpit;
        public Sprite ColonistPod;
        public Sprite CopperOre;
        public Sprite CopperPlates;
        public Sprite CopperWire;
        public Sprite CrudeOil;
        public Sprite ElectronicCircuitBoard;
        public Sprite F1RocketEngine;
        public Sprite GalenaOre;
        public Sprite Gold;
        public Sprite GoldFoil;
        public Sprite Hydrogen;
        public Sprite HydrogenChloride;
        public Sprite IronChloride;
        public Sprite IronOre;
        public Sprite IronPlates;
        public Sprite Kerosine;
        public Sprite LeadAcidBattery;
        public Sprite LeadPlates;
        public Sprite Limestone;
        public Sprite Quartz;
        public Sprite RawWood;
        public Sprite RocketHydrogenTank;
        /// <summary>
        /// Returned for ResourceType.R1RocketFuel, so this field name and the enum name differ by
        /// one letter, and a search for one will not find the other.
        /// </summary>
        public Sprite RP1RocketFuel;
        public Sprite Silicone;
        public Sprite SteelPlates;
        public Sprite SulfuricAcid;
        public Sprite Sulfur;
        public Sprite TinnedCopperWire;
        public Sprite TinOre;
        public Sprite TinPlates;
        public Sprite Water;
        public Sprite Wood;
        public Sprite WoodPlanks;
        /// <summary>
        /// Lower, Upper and Rocker are the slots for ResourceType.Lower, ResourceType.Upper and
        /// ResourceType.Rocket; Rocker is the slot behind Rocket.
        /// </summary>
        public Sprite Lower;
        public Sprite Upper;
        public Sprite Rocker;

        /// <summary>
        /// Sprites for the second set of resource types, matched in the second block of the switch.
        /// </summary>
        public Sprite Dust;
        public Sprite Ice;
        public Sprite Methane;
        public Sprite CarbonDioxide;
        public Sprite Lithium;
        public Sprite Cyanobacteria;
        public Sprite ChlorineGas;
        public Sprite CarbonMonoxide;
        public Sprite LithiumPlates;
        public Sprite Methanol;
        public Sprite Biopolymers;
        public Sprite PrintingSand3D;
        public Sprite Dichloromethane;
        public Sprite Oxygen;
        public Sprite LiSBattery;
        public Sprite PrintingInk3D;
        public Sprite LiquidCopper;
        public Sprite HydrogenPeroxide;
        public Sprite PrintedCircuitBoard;
        public Sprite PrintedTubes;
        public Sprite LiquidTinCopper;
        public Sprite HTPRocketFuel;
        public Sprite PrintedElectronicComponents;
        public Sprite Plating;
        public Sprite RobotCasing;
        public Sprite HTPRocketEngine;
        public Sprite RoboticParts;
        public Sprite PrintedElectronicBoard;
        public Sprite BuildBots;
        public Sprite FreighterCockpit;
        public Sprite SpaceStationComponents;
        public Sprite FreighterUpper;
        public Sprite FreighterLower;
        public Sprite Freighter;

        /// <summary>
        /// Sprites for the third set of resource types, matched in the third block of the switch.
        /// </summary>
        public Sprite Hydroxyl;
        public Sprite Graphite;
        public Sprite Nickel;
        public Sprite AsteroidSoil;
        public Sprite Nitrogen;
        public Sprite Bromellite;
        public Sprite Uranium;
        public Sprite Glucose;
        public Sprite Ammonia;
        public Sprite Graphene;
        public Sprite GrapheneDispersion;
        public Sprite NickelPlates;
        public Sprite FertilisedSoil;
        public Sprite AirSupply;
        public Sprite Plutonium;
        public Sprite LithiumDeuteride;
        public Sprite Ethanol;
        public Sprite GraphenePrintingInk;
        public Sprite GrapheneNanotubes;
        public Sprite BerylliumOxide;
        public Sprite TriggerDevice;
        public Sprite Fiberglass;
        public Sprite GrapheneCircuitBoard;
        public Sprite NanoElectronics;
        public Sprite LifeSupportSystem;
        public Sprite ArtificialEcosystem;
        public Sprite PulseUnitCasing;
        public Sprite NuclearDevice;
        public Sprite PusherPlate;
        public Sprite NanoElectronicBoard;
        public Sprite PropulsionModule;
        public Sprite BiosphereCasing;
        public Sprite ProtectiveShielding;
        public Sprite ControlCenterUnits;
        public Sprite PulseUnits;
        public Sprite OrionEngine;
        public Sprite Biosphere;
        public Sprite Bridge;
        public Sprite GenerationShipLower;
        public Sprite GenerationShipUpper;
        public Sprite GenerationShip;
        /// <summary>
        /// Declared at the end of the region, but matched in the second block of the switch beside
        /// Rocket.
        /// </summary>
        public Sprite Engineer;

        #endregion

        /// <summary>
        /// Returns the sprite for a resource type by matching the enum value to one case and
        /// returning that field's current value. If the slot was never assigned in the Inspector,
        /// that empty reference is what comes back, so callers receive nothing both for an
        /// unassigned slot and for an unmatched type.
        /// </summary>
        public Sprite ResolveType(ResourceType type)
        {
            // Each case returns at once, so there is no fall-through, and the order of the cases
            // does not matter. A duplicate case label is a compile error, so each enum value can
            // map to only one sprite.
            switch (type)
            {
                // These cases cover the first group of fields and follow their declaration order,
                // except that ColonistPod is matched after Limestone.
                case ResourceType.BasicCircuitBoard:
                    return BasicCircuitBoard;
                case ResourceType.BasicElectronicBoard:
                    return BasicElectronicBoard;
                case ResourceType.BasicElectronicComponents:
                    return BasicElectronicComponents;
                case ResourceType.CalciumChloride:
                    return CalciumChloride;
                case ResourceType.Carbon:
                    return Carbon;
                case ResourceType.Chloride:
                    return Chloride;
                case ResourceType.CircuitBoard:
                    return CircuitBoard;
                case ResourceType.CircuitPanels:
                    return CircuitPanels;
                case ResourceType.Coal:
                    return Coal;
                case ResourceType.Cockpit:
                    return Cockpit;
                case ResourceType.CopperOre:
                    return CopperOre;
                case ResourceType.CopperPlates:
                    return CopperPlates;
                case ResourceType.CopperWire:
                    return CopperWire;
                case ResourceType.CrudeOil:
                    return CrudeOil;
                case ResourceType.ElectronicCircuitBoard:
                    return ElectronicCircuitBoard;
                case ResourceType.F1RocketEngine:
                    return F1RocketEngine;
                case ResourceType.GalenaOre:
                    return GalenaOre;
                case ResourceType.Gold:
                    return Gold;
                case ResourceType.GoldFoil:
                    return GoldFoil;
                case ResourceType.Hydrogen:
                    return Hydrogen;
                case ResourceType.HydrogenChloride:
                    return HydrogenChloride;
                case ResourceType.IronChloride:
                    return IronChloride;
                case ResourceType.IronOre:
                    return IronOre;
                case ResourceType.IronPlates:
                    return IronPlates;
                case ResourceType.Kerosine:
                    return Kerosine;
                case ResourceType.LeadAcidBattery:
                    return LeadAcidBattery;
                case ResourceType.LeadPlates:
                    return LeadPlates;
                case ResourceType.Limestone:
                    return Limestone;
                // Placed out of alphabetical order; moving it changes nothing, because case order
                // is irrelevant in a switch.
                case ResourceType.ColonistPod:
                    return ColonistPod;
                case ResourceType.Quartz:
                    return Quartz;
                case ResourceType.RawWood:
                    return RawWood;
                case ResourceType.RocketHydrogenTank:
                    return RocketHydrogenTank;
                // The enum value is R1RocketFuel, but the slot it returns is RP1RocketFuel.
                case ResourceType.R1RocketFuel:
                    return RP1RocketFuel;
                case ResourceType.Silicone:
                    return Silicone;
                case ResourceType.SteelPlates:
                    return SteelPlates;
                case ResourceType.SulfuricAcid:
                    return SulfuricAcid;
                case ResourceType.Sulfur:
                    return Sulfur;
                case ResourceType.TinnedCopperWire:
                    return TinnedCopperWire;
                case ResourceType.TinOre:
                    return TinOre;
                case ResourceType.TinPlates:
                    return TinPlates;
                case ResourceType.Water:
                    return Water;
                case ResourceType.Wood:
                    return Wood;
                case ResourceType.WoodPlanks:
                    return WoodPlanks;

                // These cases cover the second group of resources, plus the Lower, Upper, Rocket
                // and Engineer types.
                case ResourceType.Lower:
                    return Lower;
                case ResourceType.Upper:
                    return Upper;
                // ResourceType.Rocket resolves to the field named Rocker.
                case ResourceType.Rocket:
                    return Rocker;
                case ResourceType.Engineer:
                    return Engineer;
                case ResourceType.PrintingInk3D:
                    return PrintingInk3D;
                case ResourceType.PrintingSand3D:
                    return PrintingSand3D;
                case ResourceType.Biopolymers:
                    return Biopolymers;
                case ResourceType.BuildBots:
                    return BuildBots;
                case ResourceType.CarbonDioxide:
                    return CarbonDioxide;
                case ResourceType.CarbonMonoxide:
                    return CarbonMonoxide;
                case ResourceType.ChlorineGas:
                    return ChlorineGas;
                case ResourceType.FreighterCockpit:
                    return FreighterCockpit;
                case ResourceType.Cyanobacteria:
                    return Cyanobacteria;
                case ResourceType.Dichloromethane:
                    return Dichloromethane;
                case ResourceType.Dust:
                    return Dust;
                case ResourceType.Freighter:
                    return Freighter;
                case ResourceType.HTPRocketFuel:
                    return HTPRocketFuel;
                case ResourceType.HTPRocketEngine:
                    return HTPRocketEngine;
                case ResourceType.HydrogenPeroxide:
                    return HydrogenPeroxide;
                case ResourceType.Ice:
                    return Ice;
                case ResourceType.LiquidCopper:
                    return LiquidCopper;
                case ResourceType.LiquidTinCopper:
                    return LiquidTinCopper;
                case ResourceType.LiSBattery:
                    return LiSBattery;
                case ResourceType.Lithium:
                    return Lithium;
                case ResourceType.LithiumPlates:
                    return LithiumPlates;
                case ResourceType.FreighterLower:
                    return FreighterLower;
                case ResourceType.Methane:
                    return Methane;
                case ResourceType.Methanol:
                    return Methanol;
                case ResourceType.Oxygen:
                    return Oxygen;
                case ResourceType.Plating:
                    return Plating;
                case ResourceType.PrintedCircuitBoard:
                    return PrintedCircuitBoard;
                case ResourceType.PrintedElectronicBoard:
                    return PrintedElectronicBoard;
                case ResourceType.PrintedElectronicComponents:
                    return PrintedElectronicComponents;
                case ResourceType.PrintedTubes:
                    return PrintedTubes;
                case ResourceType.RobotCasing:
                    return RobotCasing;
                case ResourceType.RoboticParts:
                    return RoboticParts;
                case ResourceType.SpaceStationComponents:
                    return SpaceStationComponents;
                case ResourceType.FreighterUpper:
                    return FreighterUpper;

                // These cases cover the third group and follow the field order one for one.
                case ResourceType.Hydroxyl:
                    return Hydroxyl;
                case ResourceType.Graphite:
                    return Graphite;
                case ResourceType.Nickel:
                    return Nickel;
                case ResourceType.AsteroidSoil:
                    return AsteroidSoil;
                case ResourceType.Nitrogen:
                    return Nitrogen;
                case ResourceType.Bromellite:
                    return Bromellite;
                case ResourceType.Uranium:
                    return Uranium;
                case ResourceType.Glucose:
                    return Glucose;
                case ResourceType.Ammonia:
                    return Ammonia;
                case ResourceType.Graphene:
                    return Graphene;
                case ResourceType.GrapheneDispersion:
                    return GrapheneDispersion;
                case ResourceType.NickelPlates:
                    return NickelPlates;
                case ResourceType.FertilisedSoil:
                    return FertilisedSoil;
                case ResourceType.AirSupply:
                    return AirSupply;
                case ResourceType.Plutonium:
                    return Plutonium;
                case ResourceType.LithiumDeuteride:
                    return LithiumDeuteride;
                case ResourceType.Ethanol:
                    return Ethanol;
                case ResourceType.GraphenePrintingInk:
                    return GraphenePrintingInk;
                case ResourceType.GrapheneNanotubes:
                    return GrapheneNanotubes;
                case ResourceType.BerylliumOxide:
                    return BerylliumOxide;
                case ResourceType.TriggerDevice:
                    return TriggerDevice;
                case ResourceType.Fiberglass:
                    return Fiberglass;
                case ResourceType.GrapheneCircuitBoard:
                    return GrapheneCircuitBoard;
                case ResourceType.NanoElectronics:
                    return NanoElectronics;
                case ResourceType.LifeSupportSystem:
                    return LifeSupportSystem;
                case ResourceType.ArtificialEcosystem:
                    return ArtificialEcosystem;
                case ResourceType.PulseUnitCasing:
                    return PulseUnitCasing;
                case ResourceType.NuclearDevice:
                    return NuclearDevice;
                case ResourceType.PusherPlate:
                    return PusherPlate;
                case ResourceType.NanoElectronicBoard:
                    return NanoElectronicBoard;
                case ResourceType.PropulsionModule:
                    return PropulsionModule;
                case ResourceType.BiosphereCasing:
                    return BiosphereCasing;
                case ResourceType.ProtectiveShielding:
                    return ProtectiveShielding;
                case ResourceType.ControlCenterUnits:
                    return ControlCenterUnits;
                case ResourceType.PulseUnits:
                    return PulseUnits;
                case ResourceType.OrionEngine:
                    return OrionEngine;
                case ResourceType.Biosphere:
                    return Biosphere;
                case ResourceType.Bridge:
                    return Bridge;
                case ResourceType.GenerationShipLower:
                    return GenerationShipLower;
                case ResourceType.GenerationShipUpper:
                    return GenerationShipUpper;
                case ResourceType.GenerationShip:
                    return GenerationShip;
            }
            // Reached by any value without a case, including integers cast to ResourceType that
            // name no member; callers must be ready for a null sprite.
            return null;
        }
    }
}
