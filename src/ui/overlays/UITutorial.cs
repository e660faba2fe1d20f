/*
 * Holds the parts of the tutorial popup: the characters, the speech bubble, the message and prompt
 * texts, the buttons, and one highlight object per tutorial step, grouped by name prefix into
 * tracks such as basic, train, city, factory, tech, SmarteX and copper. Nothing here activates the
 * step objects; they are exposed as public fields. The two SetTutorial overloads choose between a
 * custom action prompt and the fixed tap prompt, and after either call exactly one of ActionText
 * and DefaultActionText is visible.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace meldenex.ui.overlays
{
	/**
	 * Tutorial pop up
	 */
	public class UITutorial : MonoBehaviour
	{
		public Image Buddy;
		public Image Rubby;
		public Image Bubble;
		public TextMeshProUGUI TutorialText;
		public TextMeshProUGUI DefaultActionText;
		public TextMeshProUGUI ActionText;
		public Button TapClick;
		/// <summary>
		/// MapBlock, like TapClick and Skip, is only a reference here, and no listener is attached
		/// in this class.
		/// </summary>
		public Button MapBlock;
		public Button Skip;
		/// <summary>
		/// Step highlight objects for the basic extractor and factory track, named by the element
		/// each step points at.
		/// </summary>
		public GameObject Tutorial_SelectTileExtractor;
		public GameObject Tutorial_SelectExtractor;
		public GameObject Tutorial_SelectTileFactory;
		public GameObject Tutorial_SelectFactory;
		public GameObject Tutorial_SelectFactoryType;
		public GameObject Tutorial_Help;
		public GameObject Tutorial_ExtractorStart;
		public GameObject Tutorial_ExtractorLevel;
		public GameObject Tutorial_ExtractorSlider;
		public GameObject Tutorial_ExtractorUpgrade;
		public GameObject Tutorial_ExtractorBoost;
		public GameObject Tutorial_ExtractorMultiplier;
		public GameObject TrainTutorial_Start;
		public GameObject TrainTutorial_Station1TileSelect;
		public GameObject TrainTutorial_Station2TileSelect;
		public GameObject TrainTutorial_TracksTileSelect;
		public GameObject TrainTutorial_Tracks2TileSelect;
		public GameObject TrainTutorial_CreateStation;
		public GameObject TrainTutorial_Tracks;
		public GameObject TrainTutorial_CreateTrain;
		public GameObject CityTutorial_Request;
		public GameObject CityTutorial_Select;
		public GameObject CityTutorial_CityInfo;
		public GameObject CityTutorial_Friendship;
		public GameObject CityTutorial_Boost;
		public GameObject Tutorial_FactoryStart;
		public GameObject Tutorial_FactoryCraftStorage;
		public GameObject Tech_Start;
		public GameObject Tech_Unlocked;
		public GameObject Tech_New;
		public GameObject Tech_Carbon;
		public GameObject Tech_CoalWater;
		public GameObject Tech_Wood;
		/// <summary>
		/// UITech_Wood is a Button, unlike the GameObject fields around it.
		/// </summary>
		public Button UITech_Wood;
		public GameObject Tutorial_CarbonStart;
		public GameObject Tutorial_SelectTileWaterExtractor;
		public GameObject Tutorial_SelectTileCoalExtractor;
		public GameObject Tutorial_SelectTileCarbon;

		/// <summary>
		/// Step objects for the SmarteX track.
		/// </summary>
		public GameObject SmarteX_Start;
		public GameObject SmarteX_Packs;
		public GameObject SmarteX_Library;
		public GameObject SmarteX_Close;
		public GameObject SmarteX_City;
		public GameObject SmarteX_CityCards;
		public GameObject SmarteX_Card;

		/// <summary>
		/// Step objects for the copper track, covering tiles, station, tracks and plates.
		/// </summary>
		public GameObject CopperTutorial_Start;
		public GameObject CopperTutorial_Tile;
		public GameObject CopperTutorial_StationTile;
		public GameObject CopperTutorial_TracksTileSelect;
		public GameObject CopperTutorial_Tracks2TileSelect;
		public GameObject CopperTutorial_Plates;

		/// <summary>
		/// Default prompt shown whenever a step gives no action text.
		/// </summary>
		private const string TextTap = "TAP TO CONTINUE";
		
		/// <summary>
		/// With an action text, the custom prompt replaces the default tap prompt.
		/// </summary>
		public void SetTutorial(string message, string action)
		{
			TutorialText.text = message;
			ActionText.text = action;
			ActionText.gameObject.SetActive(true);
			DefaultActionText.gameObject.SetActive(false);
		}
		/// <summary>
		/// Without an action, the constant tap prompt is written back each time, so the default
		/// text always matches TextTap.
		/// </summary>
		public void SetTutorial(string message)
		{
			TutorialText.text = message;
			DefaultActionText.text = TextTap;
			ActionText.gameObject.SetActive(false);
			DefaultActionText.gameObject.SetActive(true);
		}
	}
}
