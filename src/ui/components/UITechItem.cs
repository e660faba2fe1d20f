/*
 * A tech-tree entry for one resource type with three looks: locked, unlocked without a building,
 * and unlocked with a building. Unlocked stores its flags and restyles the clickable tap button;
 * for a locked entry it fills only the disabled icon and label. Start wires the click, which
 * reports TechType through itemSelected, and then reapplies the stored flags. TechType must be set
 * before Unlocked runs, because the icon, the label text and the colour group all come from it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using meldenex.control;
using meldenex.data;
using meldenex.utils;

namespace meldenex.ui.components {

	public class UITechItem : MonoBehaviour
	{
		/// <summary>
		/// Callback signature shared with UITechItemTab, so one handler can serve both entries and
		/// tabs.
		/// </summary>
		public delegate void ItemSelected(ResourceType type);
		public ItemSelected itemSelected;

		private const string Unknown = "????????";

		public UITapButton ClickArea;
		public GameObject newIcon;
		public Image Icon;
		public Image IconDisabled;
		public TextMeshProUGUI Label;
		public TextMeshProUGUI LabelDisabled;
		public ResourceType TechType;
		/// <summary>
		/// Last flags passed to Unlocked; they start false, so an entry that never receives flags
		/// shows as locked once Start runs.
		/// </summary>
		private bool unlock;
		private bool hasbuilding;
		/// <summary>
		/// Working copy of the tap button's sprite state, rebuilt from the button on every unlocked
		/// call.
		/// </summary>
		private SpriteState spriteState;

		void Start()
		{
			ClickArea.onClick.AddListener (OnClick);
			// Re-renders with whatever flags Unlocked last stored, or with the locked look if
			// Unlocked was never called.
			Unlocked (unlock, hasbuilding);
		}

		/// <summary>
		/// Does nothing when no itemSelected handler is assigned.
		/// </summary>
		private void OnClick(){
			if (itemSelected != null) {
				itemSelected (TechType);
			}
		}

		public void SetNew(bool newResource){
			// Reads the stored hasbuilding flag, so call this after Unlocked; an entry that
			// already has a building never shows the new marker.
			newIcon.SetActive (newResource && !hasbuilding);
		}

		public void Unlocked(bool unlock, bool hasbuilding){
			this.unlock = unlock;
			this.hasbuilding = hasbuilding;

			// Starts from the button's current sprite, which stays in place when a built type
			// matches none of the colour groups below.
			var sprite = ClickArea.image.sprite;
			// Either flag counts as unlocked: the tap button appears and the disabled label is
			// hidden.
			ClickArea.gameObject.SetActive (unlock || hasbuilding);
			LabelDisabled.gameObject.SetActive (!(unlock || hasbuilding));
			if (unlock || hasbuilding){
				// Icon and display name are resolved from TechType on each call, so a changed
				// TechType only shows after another Unlocked call.
				Icon.sprite = GameControl.game.values.resourceIcons.ResolveType(TechType);
				Label.text = TypeUtil.GetTypeString(TechType.ToString());
				// Label colour defaults to white; the lighter colour groups below switch it to
				// black.
				Color color = Color.white;
				// Pressed and disabled sprites are edited on this copy and written back to the
				// button as a whole after the switch.
				spriteState = ClickArea.spriteState;
				// With a building, the type selects a colour family whose pressed variant also
				// serves as the disabled sprite; for example, Sulfur gets the yellow sprite, the
				// yellow pressed sprite and a black label. A type that matches no case keeps the
				// button's existing sprites.
				if (hasbuilding) {
					switch (TechType) {
					case ResourceType.CrudeOil:
					case ResourceType.Kerosine:
					case ResourceType.LeadAcidBattery:
					case ResourceType.R1RocketFuel:
					case ResourceType.SteelPlates:
					case ResourceType.HTPRocketFuel:
					case ResourceType.Plating:
					case ResourceType.RobotCasing:
						sprite = GameControl.game.values.commonGraphicAssets.spriteTechRed;
						spriteState.pressedSprite = GameControl.game.values.commonGraphicAssets.spriteTechRedPressed;
						spriteState.disabledSprite = GameControl.game.values.commonGraphicAssets.spriteTechRedPressed;
						break;
					case ResourceType.SulfuricAcid:
					case ResourceType.Sulfur:
						sprite = GameControl.game.values.commonGraphicAssets.spriteTechYellow;
						spriteState.pressedSprite = GameControl.game.values.commonGraphicAssets.spriteTechYellowPressed;
						spriteState.disabledSprite = GameControl.game.values.commonGraphicAssets.spriteTechYellowPressed;
						color = Color.black;
						break;
					case ResourceType.Quartz:
					case ResourceType.Silicone:
					case ResourceType.PrintedTubes:
						sprite = GameControl.game.values.commonGraphicAssets.spriteTechLightBrown;
						spriteState.pressedSprite = GameControl.game.values.commonGraphicAssets.spriteTechLightBrownPressed;
						spriteState.disabledSprite = GameControl.game.values.commonGraphicAssets.spriteTechLightBrownPressed;
						color = Color.black;
						break;
					case ResourceType.BasicCircuitBoard:
					case ResourceType.BasicElectronicBoard:
					case ResourceType.BasicElectronicComponents:
					case ResourceType.CircuitBoard:
					case ResourceType.ElectronicCircuitBoard:
					case ResourceType.PrintedCircuitBoard:
					case ResourceType.PrintedElectronicComponents:
					case ResourceType.RoboticParts:
						sprite = GameControl.game.values.commonGraphicAssets.spriteTechLightRed;
						spriteState.pressedSprite = GameControl.game.values.commonGraphicAssets.spriteTechLightRedPressed;
						spriteState.disabledSprite = GameControl.game.values.commonGraphicAssets.spriteTechLightRedPressed;
						break;
					case ResourceType.Coal:
					case ResourceType.GalenaOre:
					case ResourceType.IronOre:
					case ResourceType.Carbon:
					case ResourceType.IronChloride:
					case ResourceType.IronPlates:
					case ResourceType.LeadPlates:
						sprite = GameControl.game.values.commonGraphicAssets.spriteTechBlueMetal;
						spriteState.pressedSprite = GameControl.game.values.commonGraphicAssets.spriteTechBlueMetalPressed;
						spriteState.disabledSprite = GameControl.game.values.commonGraphicAssets.spriteTechBlueMetalPressed;
						break;
					case ResourceType.Limestone:
					case ResourceType.CalciumChloride:
						sprite = GameControl.game.values.commonGraphicAssets.spriteTechLightYellow;
						spriteState.pressedSprite = GameControl.game.values.commonGraphicAssets.spriteTechLightYellowPressed;
						spriteState.disabledSprite = GameControl.game.values.commonGraphicAssets.spriteTechLightYellowPressed;
						color = Color.black;
						break;
					case ResourceType.TinOre:
					case ResourceType.CircuitPanels:
					case ResourceType.TinnedCopperWire:
					case ResourceType.TinPlates:
					case ResourceType.LiquidTinCopper:
						sprite = GameControl.game.values.commonGraphicAssets.spriteTechAqua;
						spriteState.pressedSprite = GameControl.game.values.commonGraphicAssets.spriteTechAquaPressed;
						spriteState.disabledSprite = GameControl.game.values.commonGraphicAssets.spriteTechAquaPressed;
						color = Color.black;
						break;
					case ResourceType.Water:
					case ResourceType.Chloride:
					case ResourceType.Hydrogen:
					case ResourceType.HydrogenChloride:
					case ResourceType.HydrogenPeroxide:
					case ResourceType.Ice:
						sprite = GameControl.game.values.commonGraphicAssets.spriteTechLightBlue;
						spriteState.pressedSprite = GameControl.game.values.commonGraphicAssets.spriteTechLightBluePressed;
						spriteState.disabledSprite = GameControl.game.values.commonGraphicAssets.spriteTechLightBluePressed;
						break;
					case ResourceType.Gold:
					case ResourceType.GoldFoil:
						sprite = GameControl.game.values.commonGraphicAssets.spriteTechGold;
						spriteState.pressedSprite = GameControl.game.values.commonGraphicAssets.spriteTechGoldPressed;
						spriteState.disabledSprite = GameControl.game.values.commonGraphicAssets.spriteTechGoldPressed;
						color = Color.black;
						break;
					case ResourceType.Cockpit:
					case ResourceType.F1RocketEngine:
					case ResourceType.ColonistPod:
					case ResourceType.RocketHydrogenTank:
					case ResourceType.BuildBots:
					case ResourceType.FreighterCockpit:
					case ResourceType.HTPRocketEngine:
					case ResourceType.SpaceStationComponents:
						sprite = GameControl.game.values.commonGraphicAssets.spriteTechDarkBlue;
						spriteState.pressedSprite = GameControl.game.values.commonGraphicAssets.spriteTechDarkBluePressed;
						spriteState.disabledSprite = GameControl.game.values.commonGraphicAssets.spriteTechDarkBluePressed;
						break;
					case ResourceType.CopperOre:
					case ResourceType.CopperPlates:
					case ResourceType.CopperWire:
					case ResourceType.PrintingInk3D:
					case ResourceType.PrintingSand3D:
					case ResourceType.Dust:
					case ResourceType.LiquidCopper:
						sprite = GameControl.game.values.commonGraphicAssets.spriteTechOrange;
						spriteState.pressedSprite = GameControl.game.values.commonGraphicAssets.spriteTechOrangePressed;
						spriteState.disabledSprite = GameControl.game.values.commonGraphicAssets.spriteTechOrangePressed;
						break;
					case ResourceType.RawWood:
					case ResourceType.Wood:
					case ResourceType.WoodPlanks:
					case ResourceType.LiSBattery:
					case ResourceType.Lithium:
					case ResourceType.LithiumPlates:
						sprite = GameControl.game.values.commonGraphicAssets.spriteTechGreen;
						spriteState.pressedSprite = GameControl.game.values.commonGraphicAssets.spriteTechGreenPressed;
						spriteState.disabledSprite = GameControl.game.values.commonGraphicAssets.spriteTechGreenPressed;
						break;
					case ResourceType.Biopolymers:
					case ResourceType.ChlorineGas:
					case ResourceType.Cyanobacteria:
					case ResourceType.Dichloromethane:
					case ResourceType.Methane:
					case ResourceType.Oxygen:
						sprite = GameControl.game.values.commonGraphicAssets.spriteTechLightGreen;
						spriteState.pressedSprite = GameControl.game.values.commonGraphicAssets.spriteTechLightGreenPressed;
						spriteState.disabledSprite = GameControl.game.values.commonGraphicAssets.spriteTechLightGreenPressed;
						break;
					// These types reuse the same red family as the crude oil group.
					case ResourceType.Lower:
					case ResourceType.Upper:
					case ResourceType.Rocket:
						sprite = GameControl.game.values.commonGraphicAssets.spriteTechRed;
						spriteState.pressedSprite = GameControl.game.values.commonGraphicAssets.spriteTechRedPressed;
						spriteState.disabledSprite = GameControl.game.values.commonGraphicAssets.spriteTechRedPressed;
						break;
					}
				}else{
					// Unlocked without a building uses the same grey sprite for the normal,
					// pressed and disabled states.
					sprite = GameControl.game.values.commonGraphicAssets.spriteTechGrey;
					spriteState.pressedSprite = GameControl.game.values.commonGraphicAssets.spriteTechGrey;
					spriteState.disabledSprite = GameControl.game.values.commonGraphicAssets.spriteTechGrey;
				}
				// The colour is set only on the unlocked path; the disabled label keeps its own
				// colour.
				Label.color = color;
				ClickArea.spriteState = spriteState;
				ClickArea.image.sprite = sprite;
				// defaultSprite must match the new sprite, because the tap button's normal state
				// restores defaultSprite and would otherwise revert the colour.
				ClickArea.defaultSprite = sprite;
				ClickArea.targetGraphic.SetNativeSize();
			}else{
				// Locked entries fill only the disabled icon and label; the tap button stays
				// hidden and its sprites are left as they are.
				IconDisabled.sprite = GameControl.game.values.resourceIcons.ResolveType(TechType);
				LabelDisabled.text = TypeUtil.GetTypeString(TechType.ToString());
			}
		}
	}
}
