/*
 * One hex tile of an area outline, with up to six coloured side lines, a lock sprite and an
 * animated unlock sprite. Setup decides which lock sprites the tile shows, SetSidesActive turns on
 * chosen sides, and Clear hides the sprites, and optionally the lines, before the object is pooled
 * or reused.
 */
using UnityEngine;

using meldenex.data;

namespace meldenex.map
{
    public class HexBorder : MonoBehaviour
    {
        public SpriteRenderer locked; // this is a pattern that resemble a lock, the levels the player can buy
        public SpriteRenderer unlock; // this is a pattern that resemble a circle, that can be removed and the lock will be bought
        public SpriteRenderer E;
        public SpriteRenderer NE;
        public SpriteRenderer SE;
        public SpriteRenderer W;
        public SpriteRenderer SW;
        public SpriteRenderer NW;
        public bool borderLine;
        /// <summary>
        /// Side renderers in E, NE, SE, W, SW, NW order; Clear walks all six.
        /// </summary>
        private SpriteRenderer[] lines;
        void Awake()
        {
            lines = new SpriteRenderer[] { E, NE, SE, W, SW, NW };
            Clear(true);
        }
        /// <summary>
        /// Lines stay visible unless clearLines is true, so an area update can drop the lock
        /// overlay and keep the outline.
        /// </summary>
        public void Clear(bool clearLines = false)
        {
            if (clearLines)
            {
                for (int j = 0; j < 6; j++)
                {
                    lines[j].gameObject.SetActive(false);
                }
            }
            locked.gameObject.SetActive(false);
            unlock.gameObject.SetActive(false);
            unlock.GetComponentInChildren<Animator>().enabled = false;
        }
        /// <summary>
        /// Only shows sprites and never hides them, so it relies on an earlier Clear. A null tile
        /// shows the lock. A tile in an unexplored area shows the lock, plus the animated unlock
        /// sprite when the tile holds an UnlockBuilding. A tile in an explored area shows neither.
        /// </summary>
        public void Setup(data.location.Tile tile)
        {
            borderLine = false;
            if (tile != null)
            {
                if (!tile.area.explored)
                {
                    if (tile.hasBuilding && tile.building is industry.UnlockBuilding)
                    {
                        unlock.gameObject.SetActive(true);
                        unlock.GetComponentInChildren<Animator>().enabled = true;
                    }
                    locked.gameObject.SetActive(true);
                }
            }
            else
            {
                locked.gameObject.SetActive(true);
            }
        }
        /// <summary>
        /// Sets borderLine, which OnAreaUpdate checks to keep this piece; a direction outside the
        /// six sides changes nothing.
        /// </summary>
        public void SetSidesActive(Color color, params Direction[] directions)
        {
            borderLine = true;
            for (int i = 0, iL = directions.Length; i < iL; i++)
            {
                switch (directions[i])
                {
                    case Direction.E:
                        E.gameObject.SetActive(true);
                        E.color = color;
                        break;
                    case Direction.NE:
                        NE.gameObject.SetActive(true);
                        NE.color = color;
                        break;
                    case Direction.SE:
                        SE.gameObject.SetActive(true);
                        SE.color = color;
                        break;
                    case Direction.W:
                        W.gameObject.SetActive(true);
                        W.color = color;
                        break;
                    case Direction.SW:
                        SW.gameObject.SetActive(true);
                        SW.color = color;
                        break;
                    case Direction.NW:
                        NW.gameObject.SetActive(true);
                        NW.color = color;
                        break;
                }
            }
        }
    }
}
