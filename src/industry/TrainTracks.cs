/*
 * A track tile that indexes the neighbouring non-track buildings by the resource types they
 * request, so HasRequestType and GetRequestBuildings can answer per type. AddNeighboor creates the
 * neighbour list and the type index lazily. RemoveNeighboor sets both back to null when the last
 * neighbour leaves. The track also keeps its own list of trains without duplicates.
 */
using System;
using System.Collections.Generic;
using meldenex.control;
using meldenex.data;
using meldenex.data.location;
using meldenex.industry.transport;

namespace meldenex.industry {
    public class TrainTracks : Building {
        public List<Train> trackTrains;
        /// <summary>
        /// Null until the first neighbour is added, and null again after the last one is removed,
        /// together with requestsType.
        /// </summary>
        public List<Building> buildingNeighboors;
        public Dictionary<ResourceType, List<Building>> requestsType;

        /// <summary>
        /// Neighbour count kept in step with buildingNeighboors and exposed as neighboors.
        /// </summary>
        protected int len;

        public TrainTracks(Tile tile) : base(tile) {
            type = BuildingType.Tracks;
            trackTrains = new List<Train>();
        }

        public int neighboors => len;

        public void AddTrain(Train train) {
            if (!trackTrains.Contains(train)) {
                trackTrains.Add(train);
            }
        }

        public void RemoveTrain(Train train) {
            if (trackTrains.Contains(train)) {
                trackTrains.Remove(train);
            }
        }

        /// <summary>
        /// Tracks and UnlockBuilding are never added as neighbours. Request types are indexed even
        /// when the building is already a neighbour, so calling this again adds any newly reported
        /// types; types it no longer reports are not removed here.
        /// </summary>
        public void AddNeighboor(Building building) {
            if (building is TrainTracks || building is UnlockBuilding) return;

            if (buildingNeighboors == null) {
                buildingNeighboors = new List<Building>();
                requestsType = new Dictionary<ResourceType, List<Building>>();
                len = 0;
            }

            if (!buildingNeighboors.Contains(building)) {
                buildingNeighboors.Add(building);
                len++;
            }

            var reqs = building.GetRequestTypes();
            if (reqs != null) {
                for (int i = reqs.Count - 1; i >= 0; i--) {
                    AddResourceNeighboor(building, reqs[i]);
                }
            }
        }

        /// <summary>
        /// Precondition: a neighbour was added earlier, because buildingNeighboors is null before
        /// that.
        /// </summary>
        public void RemoveNeighboor(Building building) {
            if (building is TrainTracks || building is UnlockBuilding) return;

            if (buildingNeighboors.Contains(building)) {
                buildingNeighboors.Remove(building);
                len--;

                var reqs = building.GetRequestTypes();

                if (reqs != null) {
                    for (int i = reqs.Count - 1; i >= 0; i--) {
                        RemoveResourceNeighboor(building, reqs[i]);
                    }
                }

                // Set back to null so the null check in HasRequestType reports no requests.
                if (len == 0) {
                    buildingNeighboors = null;
                    requestsType = null;
                }
            }
        }

        public void AddResourceNeighboor(Building building, ResourceType type) {
            if (type == ResourceType.NULL) return;

            if (!requestsType.TryGetValue(type, out List<Building> list)) {
                list = new List<Building>();
                requestsType[type] = list;
            }

            if (!list.Contains(building)) {
                list.Add(building);
            }
        }

        /// <summary>
        /// Any exception, such as a NullReferenceException when requestsType is null, is logged
        /// through the game's error log instead of propagating.
        /// </summary>
        public void RemoveResourceNeighboor(Building building, ResourceType type) {
            try {
                if (requestsType.TryGetValue(type, out List<Building> list)) {
                    if (list.Contains(building)) {
                        list.Remove(building);

                        // Empty lists are removed, so a key present in requestsType always means
                        // at least one requester.
                        if (list.Count == 0) {
                            requestsType.Remove(type);
                        }
                    }
                }
            } catch (Exception e) {
                GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Checks buildingNeighboors rather than requestsType; the two are created and cleared
        /// together.
        /// </summary>
        public bool HasRequestType(ResourceType type) {
            if (buildingNeighboors == null) return false;

            return requestsType.ContainsKey(type);
        }

        /// <summary>
        /// Returns the live list rather than a copy, or null when nothing requests the type.
        /// </summary>
        public List<Building> GetRequestBuildings(ResourceType type) {
            if (requestsType != null && requestsType.TryGetValue(type, out List<Building> list)) {
                return list;
            }

            return null;
        }
    }
}
