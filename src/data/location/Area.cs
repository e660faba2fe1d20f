/*
 * Represents one map region with its tiles, buildings and tracks, the boost its metropolis grants,
 * and a compact static record for saving. Add and remove calls set per-kind changed flags that
 * ClearChanged resets. A separate flag lets Serialize reuse a cached string until DataChanged or
 * Deserialize marks it stale. AreaUpdated reapplies tile access and boost, then notifies the
 * areaUpdate listener.
 */
using UnityEngine;
using meldenex.control;
using meldenex.industry;
using meldenex.serialize;
using System.Collections.Generic;

namespace meldenex.data.location
{
    public class Area : ISerializable
    {
        public delegate void AreaUpdate(Area area);
        public AreaUpdate areaUpdate;
        public int id;
        public int level;
        public int colorid;
        public float boost;
        public float techBoost;
        public float metropolisBoost;
        public float productionBoost;
        /// <summary>
        /// Next id to hand out, shared by all areas; the constructor advances it and Deserialize
        /// raises it past any loaded id.
        /// </summary>
        public static int IDCOUNT = 0;
        public Map map;
        public AreaType type;
        public bool explored;
        public bool hasMetropolis;
        public Metropolis metropolis;

        /// <summary>
        /// Per-kind dirty flags set by the add and remove methods and reset together by
        /// ClearChanged.
        /// </summary>
        public bool areasChanged;
        public bool tilesChanged;
        public bool tracksChanged;
        public bool buildingsStaticChanged;
        public bool buildingsDynChanged;
        public Coords coords;


        public List<Tile> tiles;
        public List<Building> buildings;
        public List<TrainTracks> tracks;
        public UnlockBuilding[] unlockBuildings;

        /// <summary>
        /// Cached static record and whether it must be rebuilt before the next Serialize.
        /// </summary>
        private string stringData;
        private bool changedData;

        public Area(AreaType type, int level, Coords coords)
        {
            this.type = type;
            this.level = level;
            this.coords = coords;
            tiles = new List<Tile>();
            buildings = new List<Building>();
            tracks = new List<TrainTracks>();
            boost = 1;
            productionBoost = 1;
            colorid = -1;

            // Post-increment gives this area the current counter and advances it: a counter of 5
            // becomes this id and moves to 6.
            id = IDCOUNT++;

            buildingsStaticChanged = true;
            areasChanged = true;
            DataChanged(SerializeType.Static);
        }

        public void ClearChanged()
        {
            areasChanged = false;
            tilesChanged = false;
            tracksChanged = false;
            buildingsStaticChanged = false;
            buildingsDynChanged = false;
        }

        public void AddBuilding(Building building)
        {
            // Duplicates are ignored and leave the flag untouched; the remove methods likewise
            // flag only an actual change.
            if (!buildings.Contains(building))
            {
                buildings.Add(building);
                buildingsStaticChanged = true;
            }
        }

        public void RemoveBuilding(Building building)
        {
            if (buildings.Contains(building))
            {
                buildings.Remove(building);
                buildingsStaticChanged = true;
            }
        }

        public void AddTracks(TrainTracks track)
        {
            if (!tracks.Contains(track))
            {
                tracks.Add(track);
                tracksChanged = true;
            }
        }

        public void RemoveTracks(TrainTracks track)
        {
            if (tracks.Contains(track))
            {
                tracks.Remove(track);
                tracksChanged = true;
            }
        }

        public void AddTile(Tile tile)
        {
            if (!tiles.Contains(tile))
            {
                tile.area = this;
                tiles.Add(tile);
                tilesChanged = true;
            }
            else Debug.Log("Tile already exists!");
        }

        /// <summary>
        /// With a metropolis, only tiles whose friendlinessLevel is at or below its friendliness
        /// gain access; without one, every tile does. Access is only granted here, never taken
        /// away.
        /// </summary>
        public void FriendlinessChanged()
        {
            Tile tile;
            var i = tiles.Count - 1;
            while (i >= 0)
            {
                tile = tiles[i];
                if (hasMetropolis)
                {
                    if (tile.friendlinessLevel <= metropolis.friendliness)
                    {
                        tile.hasAccess = true;
                        tile.OnTileUpdate();
                    }
                }
                else
                {
                    tile.hasAccess = true;
                    tile.OnTileUpdate();
                }
                i--;
            }
        }

        public void AreaUpdated()
        {
            FriendlinessChanged();
            UpdateBoost();
            if (areaUpdate != null) areaUpdate(this);
        }

        public void UpdateBoost()
        {
            if (hasMetropolis)
            {
                // Example: cardCoinBoost 0.1 at baseLevel 3 with AreaBoostPerLevel 0.05 gives 0.2,
                // and techBoost 2 with TechBoostPerLevel 0.02 adds 0.04, so boost becomes 1.24.
                // Without a metropolis the previous boost stays.
                metropolisBoost = metropolis.cardCoinBoost +
                                  ((metropolis.baseLevel - 1)*GameControl.game.values.AreaBoostPerLevel);
                techBoost = metropolis.techBoost*GameControl.game.values.TechBoostPerLevel;
                boost = metropolisBoost + techBoost + 1;
            }
        }

        public void AddMetropolis(Metropolis metropolis)
        {
            // A second metropolis is ignored.
            if (!hasMetropolis)
            {
                hasMetropolis = true;
                this.metropolis = metropolis;
            }
        }

        public void DataChanged(SerializeType type)
        {
            // Only static data is tracked; other types change nothing.
            switch (type)
            {
                case SerializeType.Static:
                    changedData = true;
                    break;
            }
        }

        public void Serialize(SerializeType stype, out object data)
        {
            data = null;
            switch (stype)
            {
                case SerializeType.Static:
                    // Record format is id|level|type|row|col, rebuilt only when stale; for other
                    // types data stays null.
                    if (changedData)
                    {
                        stringData = string.Empty + id + '|' + level + '|' + (int) type + '|' + coords.row + '|' +
                                     coords.col;
                        changedData = false;
                    }
                    data = stringData;
                    break;
            }           
        }

        public void Deserialize(object data, SerializeType stype)
        {
            try
            {
                switch (stype)
                {
                    case SerializeType.Static:
                        var areaString = System.Convert.ToString(data).Split(Fields.SEPARATOR);
                        var s = 0;
                        id = System.Convert.ToInt32(areaString[s++]);
                        level = System.Convert.ToInt32(areaString[s++]);
                        type = (AreaType)System.Convert.ToInt32(areaString[s++]);
                        coords.row = System.Convert.ToInt32(areaString[s++]);
                        // Fields are read in the order Serialize writes them.
                        coords.col = System.Convert.ToInt32(areaString[s]);
                        explored = true;
                        // Loading id 7 while the counter is 3 sets it to 8, so areas created later
                        // get ids not yet used.
                        if (IDCOUNT <= id)
                        {
                            IDCOUNT = id + 1;
                        }
                        break;
                }
                // Marks the cache stale so the next Serialize rebuilds from the loaded values; a
                // parse error skips this step and is only logged.
                changedData = true;
            }
            catch (System.Exception e)
            {
                GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
            }
        }
    }
}
