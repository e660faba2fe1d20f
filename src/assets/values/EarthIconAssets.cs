/*
 * Holds one Inspector-assigned sprite for each Earth resource and maps a ResourceType to its
 * sprite through ResolveType. Code working through IIconAssets can therefore get icons without
 * knowing which planet is active. Types with no case, such as Passenger, Key, Drill or any
 * Mars-only item, give null.
 */
using meldenex.data;
using UnityEngine;
using UnityEngine.UI;

namespace meldenex.assets.values
{
    public class EarthIconAssets : MonoBehaviour, IIconAssets
    {
        /// <summary>
        /// Each field is returned as it stands by ResolveType. A field left unassigned in the
        /// Inspector therefore shows up to callers as a null icon for its type.
        /// </summary>
        [SerializeField] public Sprite BasicCircuitBoard;
        [SerializeField] public Sprite BasicElectronicBoard;
        [SerializeField] public Sprite BasicElectronicComponents;
        [SerializeField] public Sprite CalciumChloride;
        [SerializeField] public Sprite Carbon;
        [SerializeField] public Sprite Chloride;
        [SerializeField] public Sprite CircuitBoard;
        [SerializeField] public Sprite CircuitPanels;
        [SerializeField] public Sprite Coal;
        [SerializeField] public Sprite Cockpit;
        [SerializeField] public Sprite ColonistPod;
        [SerializeField] public Sprite CopperOre;
        [SerializeField] public Sprite CopperPlates;
        [SerializeField] public Sprite CopperWire;
        [SerializeField] public Sprite CrudeOil;
        [SerializeField] public Sprite ElectronicCircuitBoard;
        [SerializeField] public Sprite F1RocketEngine;
        [SerializeField] public Sprite GalenaOre;
        [SerializeField] public Sprite Gold;
        [SerializeField] public Sprite GoldFoil;
        [SerializeField] public Sprite Hydrogen;
        [SerializeField] public Sprite HydrogenChloride;
        [SerializeField] public Sprite IronChloride;
        [SerializeField] public Sprite IronOre;
        [SerializeField] public Sprite IronPlates;
        [SerializeField] public Sprite Kerosine;
        [SerializeField] public Sprite LeadAcidBattery;
        [SerializeField] public Sprite LeadPlates;
        [SerializeField] public Sprite Limestone;
        [SerializeField] public Sprite Quartz;
        [SerializeField] public Sprite RawWood;
        [SerializeField] public Sprite RocketHydrogenTank;
        [SerializeField] public Sprite RP1RocketFuel;
        [SerializeField] public Sprite Silicone;
        [SerializeField] public Sprite SteelPlates;
        [SerializeField] public Sprite SulfuricAcid;
        [SerializeField] public Sprite Sulfur;
        [SerializeField] public Sprite TinnedCopperWire;
        [SerializeField] public Sprite TinOre;
        [SerializeField] public Sprite TinPlates;
        [SerializeField] public Sprite Water;
        [SerializeField] public Sprite Wood;
        [SerializeField] public Sprite WoodPlanks;

        /// <summary>
        /// These three sprites serve the ResourceType values Lower, Upper and Rocket; the Rocket
        /// type is mapped to the field named Rocker.
        /// </summary>
        [SerializeField] public Sprite Lower;
        [SerializeField] public Sprite Upper;
        [SerializeField] public Sprite Rocker;

        [SerializeField] public Sprite Engineer;

        /// <summary>
        /// Plain switch lookup in which every case returns its field directly. A new ResourceType
        /// needs both a field and a case here; otherwise it falls to default and yields null.
        /// </summary>
        public Sprite ResolveType(ResourceType type)
        {
            switch (type)
            {
                case ResourceType.BasicCircuitBoard: return BasicCircuitBoard;
                case ResourceType.BasicElectronicBoard: return BasicElectronicBoard;
                case ResourceType.BasicElectronicComponents: return BasicElectronicComponents;
                case ResourceType.CalciumChloride: return CalciumChloride;
                case ResourceType.Carbon: return Carbon;

                case ResourceType.Chloride: return Chloride;
                case ResourceType.CircuitBoard: return CircuitBoard;
                case ResourceType.CircuitPanels: return CircuitPanels;

                case ResourceType.Coal: return Coal;
                case ResourceType.Cockpit: return Cockpit;
                case ResourceType.CopperOre: return CopperOre;
                case ResourceType.CopperPlates: return CopperPlates;
                case ResourceType.CopperWire: return CopperWire;

                case ResourceType.CrudeOil: return CrudeOil;
                case ResourceType.ElectronicCircuitBoard: return ElectronicCircuitBoard;
                case ResourceType.F1RocketEngine: return F1RocketEngine;
                case ResourceType.GalenaOre: return GalenaOre;
                case ResourceType.Gold: return Gold;

                case ResourceType.GoldFoil: return GoldFoil;
                case ResourceType.Hydrogen: return Hydrogen;
                case ResourceType.HydrogenChloride: return HydrogenChloride;
                case ResourceType.IronChloride: return IronChloride;
                case ResourceType.IronOre: return IronOre;

                case ResourceType.IronPlates: return IronPlates;
                case ResourceType.Kerosine: return Kerosine;
                case ResourceType.LeadAcidBattery: return LeadAcidBattery;
                case ResourceType.LeadPlates: return LeadPlates;
                case ResourceType.Limestone: return Limestone;

                // Case order does not affect the result, so ColonistPod sitting among the later
                // letters changes nothing about lookup.
                case ResourceType.ColonistPod: return ColonistPod;
                case ResourceType.Quartz: return Quartz;
                case ResourceType.RawWood: return RawWood;
                case ResourceType.RocketHydrogenTank: return RocketHydrogenTank;
                // The enum value R1RocketFuel is served by the field named RP1RocketFuel; the two
                // names differ, so search for both when changing this item.
                case ResourceType.R1RocketFuel: return RP1RocketFuel;

                case ResourceType.Silicone: return Silicone;
                case ResourceType.SteelPlates: return SteelPlates;
                case ResourceType.SulfuricAcid: return SulfuricAcid;
                case ResourceType.Sulfur: return Sulfur;
                case ResourceType.TinnedCopperWire: return TinnedCopperWire;

                case ResourceType.TinOre: return TinOre;
                case ResourceType.TinPlates: return TinPlates;
                case ResourceType.Water: return Water;
                case ResourceType.Wood: return Wood;
                case ResourceType.WoodPlanks: return WoodPlanks;

                case ResourceType.Lower: return Lower;
                case ResourceType.Upper: return Upper;
                // Rocket returns the Rocker sprite. Renaming either the field or the enum value
                // means updating this line.
                case ResourceType.Rocket: return Rocker;

                case ResourceType.Engineer: return Engineer;

                // Any type without a case, for example Dust, Freighter or Passenger, returns null,
                // so callers have to handle a missing icon.
                default: return null;
            }
        }
    }
}
