/*
 * A Unity component that holds sprite references and hands out the right one for a game value such
 * as a direction, resource, terrain type or building. Callers ask for a sprite by enum or index
 * and get it back. SetTile works differently: it writes the chosen sprites straight into two
 * SpriteRenderers the caller passes in. The lookups only read the fields, apart from GetCloud,
 * which also draws from Unity's shared random generator. A field left empty in the inspector comes
 * back from its lookup as null.
 */
using UnityEngine;
using meldenex.data;

namespace meldenex.assets.values {
	public class MarsGraphicAssets : MonoBehaviour, IGraphicAssets {
		/// <summary>
		/// Every public Sprite field is serialized by Unity and assigned in the inspector; the
		/// Header attributes only group them in that view.
		/// </summary>
		[Header("Screen")]
		public Sprite IntroBG;
		public Sprite ResetPanelBG;
		public Sprite WelcomeBackPanelBG;

		[Header("Buttons")]
		public Sprite TaskButton;

		[Header("BGs")]
		public Sprite ExtractorBG;
		public Sprite FactoryBG;
		public Sprite TrainStationBG;
		public Sprite CityBackBG;
		public Sprite CityFrontBG;
		public Sprite FabricatorBG;
		public Sprite FabricatorBackBG;
		public Sprite LaunchPadBG;
		public Sprite WarehouseBG;
		public Sprite TrainBG;

		[Header("Train")]
		public Sprite spriteTrainEW;
		public Sprite spriteTrainNS;
		public Sprite spriteTrainSWNE;
		public Sprite spriteTrainSENW;
		public Sprite ZeppelinNE;
		public Sprite ZeppelinSE;
		public Sprite ZeppelinNW;
		public Sprite ZeppelinSW;


		[Header("Buildings")]
		public Sprite spriteFactory;
		public Sprite spriteExtractor;
		public Sprite spriteStation;
		public Sprite spriteTracks;
		public Sprite spriteMetropolis;
		public Sprite spriteLaunchPad;
		public Sprite spriteFabricator;
		public Sprite spriteWarehouse;

		[Header("Tiles - Building")]
		public Sprite spriteTileMetropolisLevel1;

		public Sprite spriteTileMetropolisLevel2 ;
		public Sprite spriteTileMetropolisLevel3 ;
		public Sprite spriteTileMetropolisLevel4 ;
		public Sprite spriteTileMetropolisLevel5 ;
		public Sprite spriteTileMetropolisLevel6;
		public Sprite spriteTileMetropolisLevel7;
		public Sprite spriteTileMetropolisLevel8;
		public Sprite spriteTileMetropolisLevel9;
		public Sprite spriteTileMetropolisLevel10;


		public Sprite spriteTileCloud1;
		public Sprite spriteTileCloud2;
		/// <summary>
		/// SetTile places this under every building type it handles, whatever the building or city
		/// level.
		/// </summary>
		public Sprite spriteTileBuilding;

		[Header("Tiles - Background")]
		public Sprite spriteTileBrownCrater1;

		public Sprite spriteTileBrownCrater2 ;
		public Sprite spriteTileBrownDust1 ;
		public Sprite spriteTileBrownDust2 ;
		public Sprite spriteTileBrownHills1 ;
		public Sprite spriteTileBrownHills2 ;
		public Sprite spriteTileBrownMountains1 ;
		public Sprite spriteTileBrownMountains2 ;
		public Sprite spriteTileBrownPlain1 ;
		public Sprite spriteTileBrownPlain2 ;
		public Sprite spriteTileDarkRedCrater1 ;
		public Sprite spriteTileDarkRedCrater2 ;
		public Sprite spriteTileDarkRedHills1 ;
		public Sprite spriteTileDarkRedHills2 ;
		public Sprite spriteTileDarkRedMountains1 ;
		public Sprite spriteTileDarkRedMountains2 ;
		public Sprite spriteTileDarkRedPlains1 ;
		public Sprite spriteTileDarkRedPlains2 ;
		public Sprite spriteTileDarkRedStones1 ;
		public Sprite spriteTileDarkRedStones2 ;
		public Sprite spriteTileRedCrater1;

		public Sprite spriteTileRedCrater2 ;
		public Sprite spriteTileRedHills1 ;
		public Sprite spriteTileRedHills2 ;
		public Sprite spriteTileRedMountains1 ;
		public Sprite spriteTileRedMountains2 ;
		public Sprite spriteTileRedPlains1 ;
		public Sprite spriteTileRedPlains2 ;
		public Sprite spriteTileRedRocks1 ;
		public Sprite spriteTileRedRocks2;

		[Header("Resources")]
		public Sprite spriteDrillCopper;
		public Sprite spriteDrillLimestone;
		public Sprite spriteDrillTinOre;
		public Sprite spriteDrillSulfur;
		public Sprite spriteDrillIronOre;
		public Sprite spriteDrillQuartz;
		public Sprite spriteDrillGalenaOre;
		public Sprite spriteDrillGold;
		public Sprite spriteDrillDust;
		public Sprite spriteDrillIce;
		public Sprite spriteDrillCarbonDioxide;
		public Sprite spriteDrillLithium;
		public Sprite spriteDrillMethane;

		#region Public Methods
		/// <summary>
		/// Random.value lies in [0,1], so values below 0.5 give the first cloud and the rest give
		/// the second, an even split. Two calls for the same spot can therefore return different
		/// sprites.
		/// </summary>
		public Sprite GetCloud(int var = 1) {
			return Random.value < 0.5f ? spriteTileCloud1 : spriteTileCloud2;
		}

		/// <summary>
		/// Index 0 is NE, 1 is SE and 2 is NW. Any other integer, such as 3, -1 or 7, falls to SW,
		/// so this never returns a sprite outside the four.
		/// </summary>
		public Sprite GetZeppelin(int direction) {
			switch (direction) {
				case 0:
					return ZeppelinNE;
				case 1:
					return ZeppelinSE;
				case 2:
					return ZeppelinNW;
				default:
					return ZeppelinSW;
			}
		}

		/// <summary>
		/// Only E and W get the horizontal sprite. N, S and every diagonal fall through to the
		/// north-south sprite.
		/// </summary>
		public Sprite GetTrain(Direction dir) {
			if (dir == Direction.E || dir == Direction.W) {
				return spriteTrainEW;
			}

			return spriteTrainNS;
		}

		/// <summary>
		/// NE and SW share one diagonal sprite. Every other Direction, including E, W, N and S,
		/// gets the SENW sprite; for example, Direction.SE returns spriteTrainSENW.
		/// </summary>
		public Sprite GetTrainMid(Direction dir) {
			if (dir == Direction.NE || dir == Direction.SW) {
				return spriteTrainSWNE;
			}

			return spriteTrainSENW;
		}

		/// <summary>
		/// Thirteen resource types are mapped here. Any other ResourceType value skips the switch
		/// and returns null.
		/// </summary>
		public Sprite GetDrill(ResourceType type) {
			switch (type) {
				case ResourceType.Sulfur:
					return spriteDrillSulfur;
				case ResourceType.Dust:
					return spriteDrillDust;
				case ResourceType.Ice:
					return spriteDrillIce;
				case ResourceType.CarbonDioxide:
					return spriteDrillCarbonDioxide;
				case ResourceType.Lithium:
					return spriteDrillLithium;
				case ResourceType.Methane:
					return spriteDrillMethane;
				case ResourceType.CopperOre:
					return spriteDrillCopper;
				case ResourceType.GalenaOre:
					return spriteDrillGalenaOre;
				case ResourceType.Gold:
					return spriteDrillGold;
				case ResourceType.IronOre:
					return spriteDrillIronOre;
				case ResourceType.Quartz:
					return spriteDrillQuartz;
				case ResourceType.Limestone:
					return spriteDrillLimestone;
				case ResourceType.TinOre:
					return spriteDrillTinOre;
			}
			return null;
		}

		/// <summary>
		/// Only var == 1 selects the first variant, and any other value (0, 2, -1) selects the
		/// second. For example, GetSprite(TileType.RedHills, 2) returns spriteTileRedHills2. A
		/// TileType not listed returns spriteTileRedPlains1 whatever var is.
		/// </summary>
		public Sprite GetSprite(TileType type, int var = 1) {
			switch (type) {
				case TileType.BrownCrater:
					return var == 1 ? spriteTileBrownCrater1 : spriteTileBrownCrater2;

				case TileType.BrownDust:
					return var == 1 ? spriteTileBrownDust1 : spriteTileBrownDust2;

				case TileType.BrownHills:
					return var == 1 ? spriteTileBrownHills1 : spriteTileBrownHills2;

				case TileType.BrownMountains:
					return var == 1 ? spriteTileBrownMountains1 : spriteTileBrownMountains2;

				case TileType.BrownPlain:
					return var == 1 ? spriteTileBrownPlain1 : spriteTileBrownPlain2;

				case TileType.DarkRedCrater:
					return var == 1 ? spriteTileDarkRedCrater1 : spriteTileDarkRedCrater2;

				case TileType.DarkRedHills:
					return var == 1 ? spriteTileDarkRedHills1 : spriteTileDarkRedHills2;

				case TileType.DarkRedMountains:
					return var == 1 ? spriteTileDarkRedMountains1 : spriteTileDarkRedMountains2;

				case TileType.DarkRedPlains:
					return var == 1 ? spriteTileDarkRedPlains1 : spriteTileDarkRedPlains2;

				case TileType.DarkRedStones:
					return var == 1 ? spriteTileDarkRedStones1 : spriteTileDarkRedStones2;

				case TileType.RedCrater:
					return var == 1 ? spriteTileRedCrater1 : spriteTileRedCrater2;

				case TileType.RedHills:
					return var == 1 ? spriteTileRedHills1 : spriteTileRedHills2;

				case TileType.RedMountains:
					return var == 1 ? spriteTileRedMountains1 : spriteTileRedMountains2;

				case TileType.RedPlains:
					return var == 1 ? spriteTileRedPlains1 : spriteTileRedPlains2;

				case TileType.RedRocks:
					return var == 1 ? spriteTileRedRocks1 : spriteTileRedRocks2;
				default:
					return spriteTileRedPlains1;
			}
		}


		/// <summary>
		/// For each listed building type this sets building.sprite to that building's sprite and
		/// tile.sprite to spriteTileBuilding. A BuildingType not listed leaves both renderers as
		/// they were. For every listed type both renderers are dereferenced, so a null renderer
		/// throws a NullReferenceException.
		/// </summary>
		public void SetTile(BuildingType type, SpriteRenderer building, SpriteRenderer tile, int cityLevel = 0) {
			switch (type) {
				case BuildingType.Extractor:
					building.sprite = spriteExtractor;
					tile.sprite = spriteTileBuilding;
					break;
				case BuildingType.Factory:
					building.sprite = spriteFactory;
					tile.sprite = spriteTileBuilding;
					break;
				case BuildingType.Station:
					building.sprite = spriteStation;
					tile.sprite = spriteTileBuilding;
					break;
				case BuildingType.Metropolis:
					// Levels 1 to 9 pick the matching sprite. Any other value, including the
					// default 0 and anything above 10, gives level 10. For example,
					// SetTile(BuildingType.Metropolis, b, t) with no cityLevel shows
					// spriteTileMetropolisLevel10.
					switch (cityLevel) {
						case 1:
							building.sprite = spriteTileMetropolisLevel1;
							break;
						case 2:
							building.sprite = spriteTileMetropolisLevel2;
							break;
						case 3:
							building.sprite = spriteTileMetropolisLevel3;
							break;
						case 4:
							building.sprite = spriteTileMetropolisLevel4;
							break;
						case 5:
							building.sprite = spriteTileMetropolisLevel5;
							break;
						case 6:
							building.sprite = spriteTileMetropolisLevel6;
							break;
						case 7:
							building.sprite = spriteTileMetropolisLevel7;
							break;
						case 8:
							building.sprite = spriteTileMetropolisLevel8;
							break;
						case 9:
							building.sprite = spriteTileMetropolisLevel9;
							break;
						default:
							building.sprite = spriteTileMetropolisLevel10;
							break;
					}

					// The ground tile is set after the level switch and is the same for every city
					// level.
					tile.sprite = spriteTileBuilding;
					break;
				case BuildingType.LaunchPad:
					building.sprite =spriteLaunchPad;
					tile.sprite = spriteTileBuilding;
					break;
				case BuildingType.Fabricator:
					building.sprite = spriteFabricator;
					tile.sprite = spriteTileBuilding;
					break;
				case BuildingType.Warehouse:
					building.sprite = spriteWarehouse;
					tile.sprite = spriteTileBuilding;
					break;
			}

		}

		#endregion
	}
}
