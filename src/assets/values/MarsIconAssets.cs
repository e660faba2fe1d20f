/*
 * Holds the Mars icon sprites and maps a ResourceType to one of them for code that uses
 * IIconAssets. ResolveType runs two switch statements in turn. The first returns for shared
 * products and Mars-only items, but some of its cases only break. Any type not returned there goes
 * on to the second switch, which covers raw materials and basic plates. Whatever neither switch
 * returns ends as null.
 */
using UnityEngine;
using meldenex.data;

namespace meldenex.assets.values
{
    public class MarsIconAssets : MonoBehaviour, IIconAssets
    {
        /// <summary>
        /// Every field is set in the Inspector and handed back by ResolveType without any check. An
        /// unassigned field therefore gives callers a null icon, just as an unlisted type does.
        /// </summary>
        [SerializeField] public Sprite Dust;
        [SerializeField] public Sprite Ice;
        [SerializeField] public Sprite Methane;
        [SerializeField] public Sprite CarbonDioxide;
        [SerializeField] public Sprite CopperOre;
        [SerializeField] public Sprite Quartz;
        [SerializeField] public Sprite Limestone;
        [SerializeField] public Sprite TinOre;
        [SerializeField] public Sprite GalenaOre;
        [SerializeField] public Sprite Gold;
        [SerializeField] public Sprite IronOre;
        [SerializeField] public Sprite Lithium;
        [SerializeField] public Sprite Sulfur;
        [SerializeField] public Sprite Water;
        [SerializeField] public Sprite Cyanobacteria;
        [SerializeField] public Sprite ChlorineGas;
        [SerializeField] public Sprite Chloride;
        [SerializeField] public Sprite Hydrogen;
        [SerializeField] public Sprite GoldFoil;
        [SerializeField] public Sprite CarbonMonoxide;
        [SerializeField] public Sprite LeadPlates;
        [SerializeField] public Sprite SulfuricAcid;
        [SerializeField] public Sprite LithiumPlates;
        [SerializeField] public Sprite Methanol;
        [SerializeField] public Sprite Biopolymers;
        [SerializeField] public Sprite PrintingSand3D;
        [SerializeField] public Sprite Dichloromethane;
        [SerializeField] public Sprite HydrogenChloride;
        [SerializeField] public Sprite Oxygen;
        [SerializeField] public Sprite LiSBattery;
        [SerializeField] public Sprite CopperPlates;
        [SerializeField] public Sprite PrintingInk3D;
        [SerializeField] public Sprite LiquidCopper;
        [SerializeField] public Sprite Silicone;
        [SerializeField] public Sprite CalciumChloride;
        [SerializeField] public Sprite IronPlates;
        [SerializeField] public Sprite TinPlates;
        [SerializeField] public Sprite HydrogenPeroxide;
        [SerializeField] public Sprite PrintedCircuitBoard;
        [SerializeField] public Sprite PrintedTubes;
        [SerializeField] public Sprite LiquidTinCopper;
        [SerializeField] public Sprite SteelPlates;
        [SerializeField] public Sprite HTPRocketFuel;
        [SerializeField] public Sprite PrintedElectronicComponents;
        [SerializeField] public Sprite Plating;
        [SerializeField] public Sprite RobotCasing;
        [SerializeField] public Sprite HTPRocketEngine;
        [SerializeField] public Sprite RoboticParts;
        [SerializeField] public Sprite PrintedElectronicBoard;
        [SerializeField] public Sprite BuildBots;
        [SerializeField] public Sprite FreighterCockpit;
        [SerializeField] public Sprite SpaceStationComponents;
        [SerializeField] public Sprite FreighterUpper;
        [SerializeField] public Sprite FreighterLower;
        [SerializeField] public Sprite Freighter;

        /// <summary>
        /// Passenger and Engineer are returned by the first switch alongside the products, so the
        /// Mars set has its own sprites for them.
        /// </summary>
        [SerializeField] public Sprite Passenger;

        [SerializeField] public Sprite Engineer;


        /// <summary>
        /// The result comes from whichever switch first returns. For example, Water has no case in
        /// the first switch and is returned by the second. Wood only breaks in the first switch and
        /// has no case in the second, so it returns null.
        /// </summary>
        public Sprite ResolveType(ResourceType type)
        {
            switch (type)
            {

                // Shared products come first. Their sprites are taken from this component's own
                // fields, so SteelPlates here yields the Mars SteelPlates sprite rather than the
                // Earth one.
                case ResourceType.Silicone:
                    return Silicone;
                case ResourceType.SteelPlates:
                    return SteelPlates;
                case ResourceType.SulfuricAcid:
                    return SulfuricAcid;
                case ResourceType.Sulfur:
                    return Sulfur;
                // The break cases (TinnedCopperWire, Wood, WoodPlanks, Lower, Upper, Rocket, Key
                // and Drill) leave the first switch without a value. None of them appears in the
                // second switch, so all of them end at null.
                case ResourceType.TinnedCopperWire:
                    break;
                case ResourceType.TinPlates:
                    return TinPlates;
                case ResourceType.Wood:
                    break;
                case ResourceType.WoodPlanks:
                    break;
                case ResourceType.GoldFoil:
                    return GoldFoil;
                case ResourceType.Lower:
                    break;
                case ResourceType.Upper:
                    break;
                case ResourceType.Rocket:
                    break;
                case ResourceType.Key:
                    break;
                case ResourceType.Passenger:
                    return Passenger;
                case ResourceType.Drill:
                    break;
                // Engineer is the last case before the Mars-only items.
                case ResourceType.Engineer:
                    return Engineer;

                //mars crap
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
                // Freighter and its parts (FreighterCockpit, FreighterUpper and FreighterLower)
                // each map to their own sprite, while the plain Lower, Upper and Rocket types
                // above give null.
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
            }
            // This switch is reached only when the first one did not return, either because the
            // type had no case there or because its case only broke. For example, CopperOre has no
            // case above, so it gets its CopperOre sprite here.
            switch (type)
            {
                // These are the raw materials and basic plates Mars shares with Earth. None of
                // them has a case in the first switch, so each one gets its sprite only from this
                // second switch.
                case ResourceType.CopperOre:
                    return CopperOre;
                case ResourceType.Quartz:
                    return Quartz;
                case ResourceType.Limestone:
                    return Limestone;
                case ResourceType.TinOre:
                    return TinOre;
                case ResourceType.GalenaOre:
                    return GalenaOre;
                case ResourceType.Gold:
                    return Gold;
                case ResourceType.IronOre:
                    return IronOre;
                case ResourceType.Water:
                    return Water;
                case ResourceType.Chloride:
                    return Chloride;
                case ResourceType.Hydrogen:
                    return Hydrogen;
                case ResourceType.LeadPlates:
                    return LeadPlates;
                case ResourceType.HydrogenChloride:
                    return HydrogenChloride;
                case ResourceType.CopperPlates:
                    return CopperPlates;
                case ResourceType.CalciumChloride:
                    return CalciumChloride;
                case ResourceType.IronPlates:
                    return IronPlates;
            }
            // Types missing from both switches, such as Coal, CrudeOil or Cockpit, return null
            // here.
            return null;
        }
    }
}
