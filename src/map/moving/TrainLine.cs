using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using meldenex.data.location;
using meldenex.industry.transport;

namespace meldenex.map.moving
{
    // Marks each tile of a train's path on the map.
    public class TrainLine : MonoBehaviour
    {
        public Image cell;

        private List<Image> _cells = new List<Image>();
        private List<Image> _pool  = new List<Image>();

        void Awake()
        {
            cell.gameObject.SetActive(false);
        }

        public void Show(Train train)
        {
            Clear();

            if (!train.hasPath)
            {
                return;
            }

            Tile tile;
            Image image;

            for (int i = 0; i < train.pathL; i++)
            {
                tile = train.path[i];

                image = GetCell();
                image.transform.position = HexMap.GetPosition(tile.coords.row, tile.coords.col);

                _cells.Add(image);
            }
        }

        public void Clear()
        {
            for (int i = _cells.Count - 1; i >= 0; i--)
            {
                _cells[i].gameObject.SetActive(false);
                _pool.Add(_cells[i]);
            }

            _cells.Clear();
        }

        private Image GetCell()
        {
            Image image;

            if (_pool.Count > 0)
            {
                image = _pool[0];
                _pool.RemoveAt(0);
            }
            else
            {
                image = Instantiate(cell, transform);
            }

            image.gameObject.SetActive(true);

            return image;
        }
    }
}
