/*
 * Lookup contract that maps game enums such as tile, resource and direction to sprites.
 */
using UnityEngine;
using meldenex.data;

namespace meldenex.assets{
    public interface IGraphicAssets{
        Sprite GetDrill(ResourceType type);
        Sprite GetSprite(TileType type, int var = 1);
        /// <summary>
        /// Assigns sprites directly to the two renderers passed in instead of returning one.
        /// </summary>
        void SetTile(BuildingType type, SpriteRenderer building, SpriteRenderer tile, int cityLevel=0);
        Sprite GetCloud(int var = 1);
        Sprite GetZeppelin(int direction);
        Sprite GetTrain(Direction dir);
        Sprite GetTrainMid(Direction dir);
    }
}
