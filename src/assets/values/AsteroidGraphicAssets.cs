/*
 * Holds the asteroid map's sprites as public fields and maps game states to them: tile colour and
 * variant, train and airship direction, building type and city level. The fields are public, so
 * Unity serialises them and they can be set in the Inspector. AsteroidValues.Apply hands this
 * component to values.graphicAssets and copies many of its sprites into the UI. The getters return
 * a sprite for the caller to use. SetTile instead writes straight into the SpriteRenderer it is
 * given.
 */
using UnityEngine;
using meldenex.data;

namespace meldenex.assets.values {
    public class AsteroidGraphicAssets : MonoBehaviour, IGraphicAssets {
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
        /// Two sprites are for straight runs, picked by GetTrain, and two for diagonal runs, picked
        /// by GetTrainMid. AsteroidValues.Apply also uses spriteTrainEW as the generic train icon
        /// and spriteTrainSWNE for the UI's TrainSWNE slot.
        /// </summary>
        public Sprite spriteTrainEW;
        public Sprite spriteTrainNS;
        public Sprite spriteTrainSWNE;
        public Sprite spriteTrainSENW;

        /// <summary>
        /// These are indexed by GetZeppelin's integer direction rather than by the Direction enum.
        /// </summary>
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
        /// SetTile picks one of these by cityLevel. Any level outside 1 to 9 falls through to the
        /// level 10 sprite.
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

        public Sprite spriteTileCloud1;
        public Sprite spriteTileCloud2;

        public Sprite spriteTileBuildingFactoryEmpty;
        public Sprite spriteTileBuildingFactory;

        public Sprite spriteTileHex;
        public Sprite spriteTileHexBuilding;

        /// <summary>
        /// Each colour has five variants, addressed by GetSprite's var from 1 to 5.
        /// </summary>
        public Sprite spriteTileAsteroidBlue1;
        public Sprite spriteTileAsteroidBlue2;
        public Sprite spriteTileAsteroidBlue3;
        public Sprite spriteTileAsteroidBlue4;
        public Sprite spriteTileAsteroidBlue5;

        public Sprite spriteTileAsteroidGreen1;
        public Sprite spriteTileAsteroidGreen2;
        public Sprite spriteTileAsteroidGreen3;
        public Sprite spriteTileAsteroidGreen4;
        public Sprite spriteTileAsteroidGreen5;

        public Sprite spriteTileAsteroidRed1;
        public Sprite spriteTileAsteroidRed2;
        public Sprite spriteTileAsteroidRed3;
        public Sprite spriteTileAsteroidRed4;
        public Sprite spriteTileAsteroidRed5;

        public Sprite spriteBGFar;
        public Sprite spriteBGNear;

        public Sprite GetCloud(int var = 1) {
            // Random.value is uniform over 0 to 1, so each of the two cloud sprites comes back
            // about half the time.
            return Random.value < 0.5f ? spriteTileCloud1 : spriteTileCloud2;
        }

        public Sprite GetZeppelin(int direction) {
            // Only 0, 1 and 2 are matched. Every other value, including 3, negatives and large
            // numbers, gives the SW sprite.
            switch (direction) {
                case  0: return ZeppelinNE;
                case  1: return ZeppelinSE;
                case  2: return ZeppelinNW;
                default: return ZeppelinSW;
            }
        }

        public Sprite GetTrain(Direction dir) {
            // E and W get the horizontal sprite. Every other direction, diagonals included, gets
            // the NS sprite.
            if (dir == Direction.E || dir == Direction.W) {
                return spriteTrainEW;
            } else {
                return spriteTrainNS;
            }
        }

        public Sprite GetTrainMid(Direction dir) {
            // NE and SW map to the SENW sprite. All other directions, including the straight ones,
            // map to SWNE.
            if (dir == Direction.NE || dir == Direction.SW) {
                return spriteTrainSENW;
            } else {
                return spriteTrainSWNE;
            }
        }


        public Sprite GetDrill(ResourceType type) {
            return null;
        }

        public Sprite GetSprite(TileType type, int var = 1) {
            switch (type) {
                // For a coloured tile, a var outside 1 to 5 matches no inner case and breaks to
                // the final return null. For example, AsteroidRed with var 6 yields null.
                case TileType.AsteroidBlue:  switch(var) {
                    case 1: return spriteTileAsteroidBlue1;  case 2: return spriteTileAsteroidBlue2;  case 3: return spriteTileAsteroidBlue3;  case 4: return spriteTileAsteroidBlue4;  case 5: return spriteTileAsteroidBlue5;
                }; break;
                case TileType.AsteroidGreen: switch(var) {
                    case 1: return spriteTileAsteroidGreen1;  case 2: return spriteTileAsteroidGreen2;  case 3: return spriteTileAsteroidGreen3;  case 4: return spriteTileAsteroidGreen4;  case 5: return spriteTileAsteroidGreen5;
                }; break;
                case TileType.AsteroidRed: switch(var) {
                    case 1: return spriteTileAsteroidRed1;  case 2: return spriteTileAsteroidRed2;  case 3: return spriteTileAsteroidRed3;  case 4: return spriteTileAsteroidRed4;  case 5: return spriteTileAsteroidRed5;
                }; break;
                // The void tile ignores var and always uses the plain hex sprite.
                case TileType.AsteroidVoid:  return spriteTileHex;
            }
            // This is reached for tile types not listed above and for out-of-range variants, so
            // callers receive null in both cases.
            return null;
        }

        /// <summary>
        /// Only building.sprite is assigned. Building types without a case leave the renderer's
        /// current sprite in place.
        /// </summary>
        public void SetTile(BuildingType type, SpriteRenderer building, SpriteRenderer tile, int cityLevel = 0) {
            switch (type) {
                case BuildingType.Extractor:
                    building.sprite = spriteExtractor;
                    break;

                case BuildingType.Factory:
                    building.sprite = spriteFactory;
                    break;

                case BuildingType.Station:
                    building.sprite = spriteStation;
                    break;

                case BuildingType.Metropolis:
                    // The default cityLevel is 0, so a call that omits it lands in the default
                    // branch and shows the level 10 sprite. Levels above 10 do the same.
                    switch (cityLevel) {
                        case  1: building.sprite = spriteTileMetropolisLevel1;     break;
                        case  2: building.sprite = spriteTileMetropolisLevel2;     break;
                        case  3: building.sprite = spriteTileMetropolisLevel3;     break;
                        case  4: building.sprite = spriteTileMetropolisLevel4;     break;
                        case  5: building.sprite = spriteTileMetropolisLevel5;     break;
                        case  6: building.sprite = spriteTileMetropolisLevel6;     break;
                        case  7: building.sprite = spriteTileMetropolisLevel7;     break;
                        case  8: building.sprite = spriteTileMetropolisLevel8;     break;
                        case  9: building.sprite = spriteTileMetropolisLevel9;     break;
                        default: building.sprite = spriteTileMetropolisLevel10;    break;
                    }
                    break;

                case BuildingType.LaunchPad:
                    building.sprite = spriteLaunchPad;
                    break;

                case BuildingType.Fabricator:
                    building.sprite = spriteFabricator;
                    break;

                case BuildingType.Warehouse:
                    building.sprite = spriteWarehouse;
                    break;

            }

        }

    }

}
