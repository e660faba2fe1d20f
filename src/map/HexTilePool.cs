/*
 * Keeps inactive HexTile objects for reuse so that a map reload does not instantiate every tile
 * again.
 */
using UnityEngine;
using System.Collections.Generic;

namespace meldenex.map
{
    public class HexTilePool : MonoBehaviour 
    {
        public GameObject TileSource;

        private List<HexTile> _pool = new List<HexTile>();

        /// <summary>
        /// Reactivates the first pooled tile or instantiates TileSource. The caller sets the parent
        /// and position.
        /// </summary>
        public HexTile GetTile()
        {
            GameObject go;
            HexTile tile;

            if (_pool.Count > 0)
            {
                tile = _pool[0];
                tile.gameObject.SetActive(true);
                _pool.RemoveAt(0);

                go = tile.gameObject;
            }
            else
            {
                go = GameObject.Instantiate<GameObject> (TileSource);
                tile = go.GetComponent<HexTile>();
            }

            return tile;
        }

        /// <summary>
        /// Clear unbinds the tile from its data before it is hidden and pooled. No duplicate check
        /// is made.
        /// </summary>
        public void StoreTile(HexTile tile)
        {
            tile.Clear();

            tile.gameObject.SetActive(false);

            _pool.Add(tile);
        }
    }
}
