/*
 * Draws railway segments on a tile by enabling the sprites that point toward neighbouring track
 * tiles. OnTileUpdated asks the map for each of the six hex neighbours and turns on the matching
 * spoke. Diagonal links also add a half segment toward N or S. A centre piece appears where
 * east-west and diagonal links meet.
 */
using UnityEngine;
using meldenex.data;
using meldenex.data.location;
using meldenex.industry;

namespace meldenex.map
{
    public class HexTracks : MonoBehaviour 
    {
        public SpriteRenderer E;   // 0
        public SpriteRenderer NE;  // 1
        public SpriteRenderer SE;  // 2
        public SpriteRenderer W;   // 3
        public SpriteRenderer SW;  // 4
        public SpriteRenderer NW;  // 5
        public SpriteRenderer N;   // 6
        public SpriteRenderer S;   // 7
        public SpriteRenderer C;   // 8

        /// <summary>
        /// Uses the same order as the index comments on the fields, and ResetTracks relies on all
        /// nine entries.
        /// </summary>
        private SpriteRenderer[] lines;

        /// <summary>
        /// Builds the array before Clear so that ResetTracks can use it later.
        /// </summary>
        void Awake()
        {
            lines = new SpriteRenderer[]{  
                E,
                NE,
                SE,
                W,
                SW,
                NW,
                N,
                S,
                C
            };

            Clear();
        }

        /// <summary>
        /// Reads the fields directly, so it does not depend on the array built in Awake.
        /// </summary>
        public void Clear()
        {
            E.gameObject.SetActive(false);
            NE.gameObject.SetActive(false);
            SE.gameObject.SetActive(false);
            W.gameObject.SetActive(false);
            SW.gameObject.SetActive(false);
            NW.gameObject.SetActive(false);
            N.gameObject.SetActive(false);
            S.gameObject.SetActive(false);
            C.gameObject.SetActive(false);
        }

        private void ResetTracks()
        {
            for (int i = 0; i < 9; i++)
            {
                lines[i].gameObject.SetActive(false);
            }
        }

        public void OnTileUpdated(Tile tileData)
        {
            if (tileData.building != null && tileData.building is TrainTracks)
            {
                ResetTracks();

                bool connected = false;
                bool ew = false;
                bool ns = false;

                Tile remote;
                Direction dir; 

                // Casts 0 to 5 to Direction, so the first six enum values must be the six hex
                // directions.
                for (int i = 0; i < 6; i++)
                {
                    dir = (Direction)i; remote = tileData.area.map.Neighboor(tileData, dir);

                    if (remote != null && remote.hasBuilding && remote.building is TrainTracks)
                    {
                        switch (dir)
                        {
                            case Direction.E:  E.gameObject.SetActive(true);  connected = true; ew = true; break;

                            // Diagonal links also enable N for the upper pair and S for the lower
                            // pair, and they count as north-south.
                            case Direction.NE: NE.gameObject.SetActive(true); N.gameObject.SetActive(true); connected = true; ns = true; break;
                            case Direction.SE: SE.gameObject.SetActive(true); S.gameObject.SetActive(true); connected = true; ns = true; break;

                            case Direction.W:  W.gameObject.SetActive(true);  connected = true; ew = true; break;

                            case Direction.SW: SW.gameObject.SetActive(true); S.gameObject.SetActive(true); connected = true; ns = true; break;
                            case Direction.NW: NW.gameObject.SetActive(true); N.gameObject.SetActive(true); connected = true; ns = true; break;
                        }
                    }
                }

                // For example, tracks to the E and NE turn on E, NE and N and set both flags, so C
                // is added as well.
                if (ew && ns)
                {
                    C.gameObject.SetActive(true);
                }

                // An isolated track tile still shows the E segment on its own.
                if (!connected)
                {
                    E.gameObject.SetActive(true);
                }
            }
            else
            {
                // Non-track tiles show no segments.
                ResetTracks();
            }
        }
    }
}
