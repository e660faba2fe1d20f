/*
 * Supplies the Earth-themed sprites for map tiles, buildings, vehicles and panel backgrounds, and
 * implements IGraphicAssets. The sprites are assigned as public component fields. Each method
 * translates one game value into one of those sprites: a tile type and variant number, a building
 * type and city level, a travel direction, a resource type, or a random roll. SetTile differs from
 * the others because it writes directly into two SpriteRenderers instead of returning a sprite.
 * The methods store no state of their own.
 */
using UnityEngine;
using meldenex.data;

namespace meldenex.assets.values 
{
    public class EarthGraphicAssets : MonoBehaviour, IGraphicAssets
    {
        public Sprite IntroBG;
        public Sprite ResetPanelBG;
        public Sprite WelcomeBackPanelBG;
        public Sprite TaskButton;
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
        /// <summary>
        /// Read by GetTrain and GetTrainMid; the four Zeppelin sprites below are read by
        /// GetZeppelin.
        /// </summary>
        public Sprite spriteTrainEW;
        public Sprite spriteTrainNS;
        public Sprite spriteTrainSWNE;
        public Sprite spriteTrainSENW;
        public Sprite ZeppelinNE;
        public Sprite ZeppelinSE;
        public Sprite ZeppelinNW;
        public Sprite ZeppelinSW;

        public Sprite spriteFactory;
        public Sprite spriteExtractor;
        public Sprite spriteStation;
        public Sprite spriteTracks;
        public Sprite spriteMetropolis;
        public Sprite spriteLaunchPad;
        public Sprite spriteFabricator;
        public Sprite spriteWarehouse;

        /// <summary>
        /// Metropolis sprites, chosen by city level in SetTile.
        /// </summary>
        public Sprite spriteTileMetropolisLevel1;
        public Sprite spriteTileMetropolisLevel2;
        public Sprite spriteTileMetropolisLevel3;
        public Sprite spriteTileMetropolisLevel4;
        public Sprite spriteTileMetropolisLevel5;
        public Sprite spriteTileMetropolisLevel6;
        public Sprite spriteTileMetropolisLevel7;
        public Sprite spriteTileMetropolisLevel8;
        public Sprite spriteTileMetropolisLevel9;
        public Sprite spriteTileMetropolisLevel10;

        /// <summary>
        /// The two cloud variants are picked at random by GetCloud.
        /// </summary>
        public Sprite spriteTileCloud1;
        public Sprite spriteTileCloud2;
        public Sprite spriteTileBuilding;

        /// <summary>
        /// Each terrain has two variants, and GetSprite picks between them by whether its variant
        /// argument equals 1.
        /// </summary>
        public Sprite spriteTileDesertCactus1;
        public Sprite spriteTileDesertCactus2;
        public Sprite spriteTileDesertCanyon1;
        public Sprite spriteTileDesertCanyon2;
        public Sprite spriteTileDesertHills1;
        public Sprite spriteTileDesertHills2;
        public Sprite spriteTileDesertMountain1;
        public Sprite spriteTileDesertMountain2;
        public Sprite spriteTileDesertPlain1;
        public Sprite spriteTileDesertPlain2;

        public Sprite spriteTileForest1;
        public Sprite spriteTileForest2;
        public Sprite spriteTileGrassLand1;
        public Sprite spriteTileGrassLand2;
        public Sprite spriteTileHills1;
        public Sprite spriteTileHills2;
        public Sprite spriteTileMountain1;
        public Sprite spriteTileMountain2;
        public Sprite spriteTilePlain1;
        public Sprite spriteTilePlain2;

        public Sprite spriteTileSnowCanyon1;
        public Sprite spriteTileSnowCanyon2;
        public Sprite spriteTileSnowForest1;
        public Sprite spriteTileSnowForest2;
        public Sprite spriteTileSnowHills1;
        public Sprite spriteTileSnowHills2;
        public Sprite spriteTileSnowMountain1;
        public Sprite spriteTileSnowMountain2;
        public Sprite spriteTileSnowPlain1;
        public Sprite spriteTileSnowPlain2;

        /// <summary>
        /// One drill sprite for each resource that GetDrill handles.
        /// </summary>
        public Sprite spriteDrillWood;
        public Sprite spriteDrillCopper;
        public Sprite spriteDrillCoal;
        public Sprite spriteDrillWater;
        public Sprite spriteDrillLimestone;
        public Sprite spriteDrillTinOre;
        public Sprite spriteDrillSulfur;
        public Sprite spriteDrillIronOre;
        public Sprite spriteDrillCrudeOil;
        public Sprite spriteDrillQuartz;
        public Sprite spriteDrillGalenaOre;
        public Sprite spriteDrillGold;

        /// <summary>
        /// Returns one of the two cloud sprites with roughly even odds.
        /// </summary>
        public Sprite GetCloud(int var = 1)
        {
            // UnityEngine.Random.value lies in 0 to 1 inclusive. A roll of 0.2 gives the first
            // cloud, and a roll of 0.5 or above, such as 0.73, gives the second.
            float rand = Random.value;

            if (rand < 0.5f)
            {
                return spriteTileCloud1;
            }
            else
            {
                return spriteTileCloud2;
            }
        }

        /// <summary>
        /// Maps a direction index to a zeppelin sprite: 0 is NE, 1 is SE, 2 is NW and 3 is SW.
        /// </summary>
        public Sprite GetZeppelin(int direction)
        {
            switch (direction)
            {
                case 0:
                    return ZeppelinNE;

                case 1:
                    return ZeppelinSE;

                case 2:
                    return ZeppelinNW;

                case 3:
                // Because case 3 shares the default, any index outside 0 to 2, such as -1 or 7,
                // also yields the SW sprite.
                default:
                    return ZeppelinSW;
            }
        }

        /// <summary>
        /// Only east and west use the east-west sprite; every other direction, diagonals included,
        /// falls to the north-south one.
        /// </summary>
        public Sprite GetTrain(Direction dir)
        {
            switch (dir)
            {

                case Direction.E:
                case Direction.W:
                    return spriteTrainEW;

                default:
                    return spriteTrainNS;
            }
        }

        /// <summary>
        /// NE and SW map to spriteTrainSENW, and every other direction, including the four straight
        /// ones, maps to spriteTrainSWNE.
        /// </summary>
        public Sprite GetTrainMid(Direction dir)
        {
            switch (dir)
            {
                case Direction.NE:
                case Direction.SW:
                    return spriteTrainSENW;

                default:
                    return spriteTrainSWNE;
            }
        }

        /// <summary>
        /// Returns the drill sprite for the twelve resources listed below.
        /// </summary>
        public Sprite GetDrill(ResourceType type)
        {
            switch(type)
            {
                case ResourceType.Sulfur:
                    return spriteDrillSulfur;

                case ResourceType.CrudeOil:
                    return spriteDrillCrudeOil;

                case ResourceType.RawWood:
                    return spriteDrillWood;

                case ResourceType.Water:
                    return spriteDrillWater;

                case ResourceType.Coal:
                    return spriteDrillCoal;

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

                // Any other resource, including NULL, has no drill sprite and gets null, so
                // callers must check the result before assigning it.
                default:
                    return null;

            }
        }

        /// <summary>
        /// Translates a tile type to its sprite. A var of 1 selects the first variant, and any
        /// other value, such as 0 or 2, selects the second.
        /// </summary>
        public Sprite GetSprite(TileType type, int var = 1)
        {
            switch (type)
            {
                case TileType.DesertPlain:
                    return var == 1 ? spriteTileDesertPlain1 : spriteTileDesertPlain2;

                case TileType.DesertPlants:
                    return var == 1 ? spriteTileDesertCactus1 : spriteTileDesertCactus2;

                case TileType.DesertFeatures:
                    return var == 1 ? spriteTileDesertCanyon1 : spriteTileDesertCanyon2;

                case TileType.DesertHills:
                    return var == 1 ? spriteTileDesertHills1 : spriteTileDesertHills2;

                case TileType.DesertMountain:
                    return var == 1 ? spriteTileDesertMountain1 : spriteTileDesertMountain2;

                // The forest group draws on the sprites without a terrain prefix: ForestPlain uses
                // Plain, ForestPlants uses Forest and ForestFeatures uses GrassLand.
                case TileType.ForestPlain:
                    return var == 1 ? spriteTilePlain1 : spriteTilePlain2;

                case TileType.ForestPlants:
                    return var == 1 ? spriteTileForest1 : spriteTileForest2;

                case TileType.ForestFeatures:
                    return var == 1 ? spriteTileGrassLand1 : spriteTileGrassLand2;

                case TileType.ForestHills:
                    return var == 1 ? spriteTileHills1 : spriteTileHills2;

                case TileType.ForestMountain:
                    return var == 1 ? spriteTileMountain1 : spriteTileMountain2;

                case TileType.SnowPlain:
                    return var == 1 ? spriteTileSnowPlain1 : spriteTileSnowPlain2;

                case TileType.SnowPlants:
                    return var == 1 ? spriteTileSnowForest1 : spriteTileSnowForest2;

                case TileType.SnowFeatures:
                    return var == 1 ? spriteTileSnowCanyon1 : spriteTileSnowCanyon2;

                case TileType.SnowHills:
                    return var == 1 ? spriteTileSnowHills1 : spriteTileSnowHills2;

                case TileType.SnowMountain:
                    return var == 1 ? spriteTileSnowMountain1 : spriteTileSnowMountain2;

                // Unlisted tile types fall back to the first plain sprite whatever var is.
                default:
                    return spriteTilePlain1;
            }
        }

        /// <summary>
        /// Writes the building sprite and the ground sprite straight into the two renderers. For
        /// every type it handles, the ground becomes spriteTileBuilding, so both renderers must be
        /// non-null for those types.
        /// </summary>
        public void SetTile(BuildingType type, SpriteRenderer building, SpriteRenderer tile, int cityLevel = 0)
        {
            // A building type with no case here leaves both renderers unchanged.
            switch (type)
            {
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
                    // cityLevel defaults to 0, which lands on the level 10 sprite, as does any
                    // value above 9 or below 1. For example, level 4 gives the level 4 sprite and
                    // level 12 gives level 10.
                    switch (cityLevel)
                    {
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

                    // Set after the inner switch so that every city level shares the same ground
                    // sprite.
                    tile.sprite = spriteTileBuilding;
                    break;

                case BuildingType.LaunchPad:
                    building.sprite = spriteLaunchPad;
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
    }
}
