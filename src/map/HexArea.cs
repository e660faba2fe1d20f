/*
 * Draws each map area's coloured outline and lock overlays as pooled hex objects parented to this
 * component. UpdateMap calls AddArea for every area. AddArea outlines the area's row and column
 * range with HexBorder pieces and, for an unexplored area, fills its inside with lock objects.
 * Each area's pieces are stored by area id so OnAreaUpdate and Clear can return them to the pools.
 * Areas subscribe to areaUpdate when placed and unsubscribe in Clear. Border colours cycle through
 * a fixed palette, and an area keeps the colour index it was first given.
 */
using System.Collections.Generic;
using UnityEngine;

using meldenex.data;
using meldenex.data.location;

namespace meldenex.map
{
    public class HexArea : MonoBehaviour
    {
        public GameObject BorderSource;
        public GameObject LockedSource;
        /// <summary>
        /// Reuses the first pooled border if there is one, else instantiates BorderSource. Passing
        /// false to SetParent keeps local values, so the localPosition set next is the hex position
        /// of row and col.
        /// </summary>
        private HexBorder GetBorder(int row, int col)
        {
            GameObject obj;
            HexBorder border;
            if (_bordersPool.Count > 0)
            {
                border = _bordersPool[0];
                border.gameObject.SetActive(true);
                _bordersPool.RemoveAt(0);
                obj = border.gameObject;
            }
            else
            {
                obj = Instantiate(BorderSource);
                border = obj.GetComponent<HexBorder>();
            }
            obj.transform.SetParent(this.transform, false);
            obj.transform.localPosition = HexMap.GetPosition(row, col);
            return border;
        }
        /// <summary>
        /// A border loses all its side lines before it is pooled. The Contains check keeps one
        /// border from entering the pool twice and being handed out to two tiles.
        /// </summary>
        private void StoreBorder(HexBorder border)
        {
            border.gameObject.SetActive(false);
            border.Clear(true);
            if (!_bordersPool.Contains(border))
            {
                _bordersPool.Add(border);
            }
        }
        /// <summary>
        /// Same pooling as GetBorder, for lock overlays built from LockedSource.
        /// </summary>
        private GameObject GetLocked(int row, int col)
        {
            GameObject obj;
            if (_lockedPool.Count > 0)
            {
                obj = _lockedPool[0];
                obj.gameObject.SetActive(true);
                _lockedPool.RemoveAt(0);
            }
            else
            {
                obj = Instantiate(LockedSource);
            }
            obj.transform.SetParent(this.transform, false);
            obj.transform.localPosition = HexMap.GetPosition(row, col);
            return obj;
        }
        private void StoreLocked(GameObject locked)
        {
            locked.gameObject.SetActive(false);
            if (!_lockedPool.Contains(locked))
            {
                _lockedPool.Add(locked);
            }
        }


        /// <summary>
        /// Marks areas already drawn, so AddArea skips them until Clear empties it.
        /// </summary>
        private Dictionary<Area, bool> _placedAreas;
        /// <summary>
        /// Borders and lock objects currently shown, keyed by area id.
        /// </summary>
        private Dictionary<int, List<HexBorder>> _areas;
        private Dictionary<int, List<GameObject>> _areasLocked;

        private List<HexBorder> _bordersPool = new List<HexBorder>();
        private List<GameObject> _lockedPool = new List<GameObject>();

        private List<Color> borderColors;
        /// <summary>
        /// Index of the next palette colour to hand out; cL is the palette size.
        /// </summary>
        private int cI = 0;
        private int cL;
        void Awake()
        {
            _placedAreas = new Dictionary<Area, bool>();
            _areas = new Dictionary<int, List<HexBorder>>();
            _areasLocked = new Dictionary<int, List<GameObject>>();

            // Parses the palette once. cI also serves as the loop index and is reset to 0
            // afterwards, so colour assignment starts at the first entry.
            borderColors = new List<Color>(); Color c;
            string[] colorStrings = { "#b64055", "#6b6982", "#dc8e67", "#3b3733", "#e5b91a", "#6f2c30", "#c0732e", "#e8e0b3" };
            cL = colorStrings.Length;
            while (cI < cL)
            {
                ColorUtility.TryParseHtmlString(colorStrings[cI], out c);
                borderColors.Add(c);
                cI++;
            }
            cI = 0;
        }
        Map map;
        public void UpdateMap(Map map)
        {
            this.map = map;
            foreach (Area area in map.idAreas.Values)
            {
                AddArea(area);
            }
        }
        /// <summary>
        /// Returns every border and lock of each area in the current map to the pools and
        /// unsubscribes from updates. Emptying _placedAreas lets a later UpdateMap draw the areas
        /// again.
        /// </summary>
        public void Clear()
        {
            _placedAreas.Clear();
            if (map != null && map.idAreas != null)
                foreach (Area area in map.idAreas.Values)
                {
                    area.areaUpdate -= OnAreaUpdate;
                    var borders = _areas[area.id];
                    var count = borders.Count - 1;
                    for (int i = count; i >= 0; i--)
                    {
                        StoreBorder(borders[i]);
                    }
                    var locks = _areasLocked[area.id];
                    count = locks.Count - 1;
                    for (int i = count; i >= 0; i--)
                    {
                        StoreLocked(locks[i]);
                    }
                }
        }
        /// <summary>
        /// Borders and locks are drawn only for an AreasMap, but the area is subscribed and marked
        /// placed either way.
        /// </summary>
        private void AddArea(Area area)
        {
            if (_placedAreas.ContainsKey(area))
            {
                return;
            }
            if (this.map is AreasMap map)
            {
                // Rows span centerRow ± AREA_HWIDTH with top exclusive, and columns do the same
                // with AREA_HHEIGHT. E.g. area row 2 with AREA_WIDTH 9 and AREA_HWIDTH 4 gives
                // centerRow 18, bottom 14 and top 23, so rows 14 to 22.
                int centerRow = area.coords.row * map.AREA_WIDTH;
                int centerCol = area.coords.col * map.AREA_HEIGHT;

                int bottom = centerRow - map.AREA_HWIDTH;
                int top = centerRow + map.AREA_HWIDTH + 1;

                int left = centerCol - map.AREA_HHEIGHT;
                int right = centerCol + map.AREA_HHEIGHT + 1;
                GameObject locked;
                List<GameObject> lockeds = new List<GameObject>();
                HexBorder border;

                // Locks cover only the inside, one tile in from each edge, because the edge tiles
                // carry borders; an explored area gets an empty lock list.
                if (!area.explored)
                {
                    for (int r = bottom + 1; r < top - 1; r++)
                    {
                        for (int c = left + 1; c < right - 1; c++)
                        {
                            locked = GetLocked(r, c);
                            lockeds.Add(locked);
                        }
                    }
                }
                _areasLocked[area.id] = lockeds;
                // A saved colour index is reused and also moves the cycle to it; otherwise the
                // area takes the current index. E.g. colorid 7 with 8 colours draws colour 7 and
                // wraps cI to 0, so the next new area gets colour 0.
                if (area.colorid != -1)
                {
                    cI = area.colorid;
                }
                else
                {
                    area.colorid = cI;
                }
                Color color = borderColors[cI];
                cI += 1; if (cI == cL)
                {
                    cI = 0;
                }

                List<HexBorder> borders = new List<HexBorder>();
                // Each column gets a border on the bottom row and on the top row; the corner tiles
                // add their W or E side.
                for (int c = left; c < right; c++)
                {
                    border = GetBorder(bottom, c);
                    border.Setup(map.GetTile(bottom, c));
                    if (c == left)
                    {
                        // Rows are offset by parity, so the slanted sides that face out of the
                        // area differ between even and odd rows; parity decides whether a corner
                        // also shows NW or NE.
                        if (bottom % 2 == 0)
                        {
                            border.SetSidesActive(color, Direction.W, Direction.SW, Direction.SE, Direction.NW);
                        }
                        else
                        {
                            border.SetSidesActive(color, Direction.W, Direction.SW, Direction.SE);
                        }
                    }
                    else if (c == right - 1)
                    {
                        if (bottom % 2 == 0)
                        {
                            border.SetSidesActive(color, Direction.E, Direction.SW, Direction.SE);
                        }
                        else
                        {
                            border.SetSidesActive(color, Direction.E, Direction.SW, Direction.SE, Direction.NE);
                        }
                    }
                    else
                    {
                        border.SetSidesActive(color, Direction.SW, Direction.SE);
                    }
                    borders.Add(border);

                    border = GetBorder(top - 1, c);
                    border.Setup(map.GetTile(top - 1, c));
                    if (c == left)
                    {
                        if (top % 2 == 0)
                        {
                            border.SetSidesActive(color, Direction.W, Direction.NW, Direction.NE);
                        }
                        else
                        {
                            border.SetSidesActive(color, Direction.W, Direction.SW, Direction.NW, Direction.NE);
                        }
                    }
                    else if (c == right - 1)
                    {
                        if (top % 2 == 0)
                        {
                            border.SetSidesActive(color, Direction.E, Direction.NW, Direction.NE, Direction.SE);
                        }
                        else
                        {
                            border.SetSidesActive(color, Direction.E, Direction.NW, Direction.NE);
                        }
                    }
                    else
                    {
                        border.SetSidesActive(color, Direction.NE, Direction.NW);
                    }
                    borders.Add(border);
                }

                // Inner rows get a border at the left and right columns. On alternate rows the
                // tile also shows its slanted sides, so the outline follows the zigzag of the
                // offset rows.
                for (int r = bottom + 1; r < top - 1; r++)
                {
                    border = GetBorder(r, left);
                    border.Setup(map.GetTile(r, left));
                    if (r % 2 == 0)
                    {
                        border.SetSidesActive(color, Direction.W, Direction.NW, Direction.SW);
                    }
                    else
                    {
                        border.SetSidesActive(color, Direction.W);
                    }
                    borders.Add(border);

                    border = GetBorder(r, right - 1);
                    border.Setup(map.GetTile(r, right - 1));
                    if (r % 2 == 0)
                    {
                        border.SetSidesActive(color, Direction.E);
                    }
                    else
                    {
                        border.SetSidesActive(color, Direction.E, Direction.NE, Direction.SE);
                    }
                    borders.Add(border);
                }
                _areas[area.id] = borders;
            }
            area.areaUpdate += OnAreaUpdate;
            _placedAreas[area] = true;
        }

        /// <summary>
        /// Pieces without side lines are pooled and removed from the area's list; pieces with lines
        /// stay but lose their lock sprites. Every lock object is pooled and the list emptied, so
        /// afterwards the area shows only its outline.
        /// </summary>
        private void OnAreaUpdate(Area area)
        {
            List<HexBorder> borders = _areas[area.id];
            var count = borders.Count - 1;
            for (int i = count; i >= 0; i--)
            {
                HexBorder b = borders[i];
                if (!b.borderLine)
                {
                    StoreBorder(b);
                    borders.RemoveAt(i);
                }
                else
                {
                    b.Clear();
                }
            }
            List<GameObject> lockeds = _areasLocked[area.id];
            count = lockeds.Count - 1;
            for (int i = count; i >= 0; i--)
            {
                StoreLocked(lockeds[i]);
            }
            lockeds.Clear();
        }
    }
}
