/*
 * Adds an outline sprite to asteroid tiles. After the base update, it chooses the outline from the
 * building, scaffolding and void state of the tile's AsteroidTile data. This runs even when the
 * base update returned early for an unexplored area.
 */
using UnityEngine;
using meldenex.industry;
using meldenex.control;
using meldenex.data;
using meldenex.data.location;

namespace meldenex.map
{
    public class HexTileAsteroid : HexTile 
    {
        public SpriteRenderer tileOutline;

        protected override void OnTileUpdated()
        {
            base.OnTileUpdated();
            
            // The bound data must be an AsteroidTile; any other type leaves tile null.
            AsteroidTile tile = _tileData as AsteroidTile;

            if (tile.hasBuilding)
            {
                // Track tiles take the factory outline when scaffolded and the plain building
                // outline otherwise, and skip the rules below.
                if (tile.building is TrainTracks)
                {
                    if (tile.hasScafolding)
                    {
                        tileOutline.sprite = GameControl.game.values.asteroidValues.graphicAssets.spriteTileBuildingFactory;
                    }
                    else
                    {
                        tileOutline.sprite = GameControl.game.values.asteroidValues.graphicAssets.spriteTileHexBuilding;
                    }

                    tileOutline.gameObject.SetActive(true);
                    return;
                }

                // A Metropolis draws no outline.
                if (tile.building is Metropolis)
                {
                    tileOutline.gameObject.SetActive(false);
                    return;
                }
            }

            // Void tiles show a filled outline when built on or scaffolded, an empty one where
            // scaffolding is possible, and none otherwise. Other tile types show an outline only
            // when they hold a building.
            if (tile.type == TileType.AsteroidVoid)
            {
                if (_tileData.hasBuilding || tile.hasScafolding)
                {
                    tileOutline.sprite = GameControl.game.values.asteroidValues.graphicAssets.spriteTileBuildingFactory;
                    tileOutline.gameObject.SetActive(true);
                }
                else if (tile.canScafold)
                {
                    tileOutline.sprite = GameControl.game.values.asteroidValues.graphicAssets.spriteTileBuildingFactoryEmpty;
                    tileOutline.gameObject.SetActive(true);
                }
                else
                {
                    tileOutline.gameObject.SetActive(false);
                }
            }
            else if (_tileData.hasBuilding)
            {
                tileOutline.sprite = GameControl.game.values.asteroidValues.graphicAssets.spriteTileHexBuilding;
                tileOutline.gameObject.SetActive(true);
            }
            else
            {
                tileOutline.gameObject.SetActive(false);
            }
        }
    }
}
