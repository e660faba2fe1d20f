/*
 * Holds a fixed set of sprite references, set as public fields on a Unity component, with no logic
 * of its own. The sprites fall into tech-button backgrounds, map and general warning icons,
 * resource and currency icons, and console tab buttons.
 */
using UnityEngine;

namespace meldenex.assets.values 
{
    public class CommonGraphicAssets : MonoBehaviour
    {
		/// <summary>
		/// Each colour in this tech group is a normal sprite paired with a Pressed sprite, so a
		/// button can swap between the two on press; Grey and Locked below have no pressed variant.
		/// </summary>
		public Sprite spriteTechBlueMetal;
		public Sprite spriteTechBlueMetalPressed;
		public Sprite spriteTechDarkBlue;
		public Sprite spriteTechDarkBluePressed;
		public Sprite spriteTechGold;
		public Sprite spriteTechGoldPressed;
		public Sprite spriteTechGreen;
		public Sprite spriteTechGreenPressed;
		public Sprite spriteTechLightGreen;
		public Sprite spriteTechLightGreenPressed;
		public Sprite spriteTechLightBlue;
		public Sprite spriteTechLightBluePressed;
		public Sprite spriteTechLightBrown;
		public Sprite spriteTechLightBrownPressed;
		public Sprite spriteTechLightRed;
		public Sprite spriteTechLightRedPressed;
		public Sprite spriteTechLightYellow;
		public Sprite spriteTechLightYellowPressed;
		public Sprite spriteTechOrange;
		public Sprite spriteTechOrangePressed;
		public Sprite spriteTechRed;
		public Sprite spriteTechRedPressed;
		public Sprite spriteTechAqua;
		public Sprite spriteTechAquaPressed;
		public Sprite spriteTechYellow;
		public Sprite spriteTechYellowPressed;
		public Sprite spriteTechGrey;
		public Sprite spriteTechLocked;
		/// <summary>
		/// Map warnings come in green, yellow and red plus an off state, and the general warning
		/// set that follows has the same four.
		/// </summary>
		public Sprite spriteMapWarningGreen;
		public Sprite spriteMapWarningYellow;
		public Sprite spriteMapWarningRed;
		public Sprite spriteMapOff;
		public Sprite spriteUnknown;
		public Sprite spriteWarningGreen;
		public Sprite spriteWarningYellow;
		public Sprite spriteWarningRed;
		public Sprite spriteOff;
		public Sprite spriteCargo;
		public Sprite spriteFriendship;
		public Sprite spriteTracks;
		public Sprite spriteGoldCoin;
		public Sprite spriteKey;
		public Sprite spriteTimeCrystal;
		public Sprite spriteCola;
		public Sprite spriteTechPoints;
		public Sprite spriteEngineer;
		public Sprite spriteTechTree;
		public Sprite spriteColonists;
		public Sprite spriteBuildBots;
		/// <summary>
		/// Each console entry again pairs a normal sprite with its Pressed one.
		/// </summary>
		public Sprite spriteConsoleCities;
		public Sprite spriteConsoleCitiesPressed;
		public Sprite spriteConsoleTrains;
		public Sprite spriteConsoleTrainsPressed;
		public Sprite spriteConsoleStations;
		public Sprite spriteConsoleStationsPressed;
		public Sprite spriteConsoleExtractors;
		public Sprite spriteConsoleExtractorsPressed;
		public Sprite spriteConsoleFactories;
		public Sprite spriteConsoleFactoriesPressed;
    }
}
