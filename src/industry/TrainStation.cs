/*
 * A track tile that also keeps the trains assigned to it, without duplicates, with numTrains kept
 * equal to the list size. UpdateValues forwards to each listed train. DataChanged is narrowed so
 * that only static changes set the dirty flag.
 */
using System.Collections.Generic;
using meldenex.data;
using meldenex.data.location;
using meldenex.industry.transport;

namespace meldenex.industry {
    public class TrainStation : TrainTracks {
        public List<Train> trains;
        /// <summary>
        /// Kept equal to trains.Count by AddStationTrain and RemoveStationTrain, and used as the
        /// loop bound in UpdateValues.
        /// </summary>
        public int numTrains;

        public TrainStation(Tile tile) : base(tile) {
            trains = new List<Train>();
            type = BuildingType.Station;

            numTrains = 0;

            name = "Station" + id;

            UpdateValues();
            DataChanged(SerializeType.Static);
        }

        public override void UpdateValues() {
            for (int i = 0;i<numTrains;i++) {
                trains[i].UpdateValues();
            }
        }

        public void AddStationTrain(Train train) {
            if (!trains.Contains(train)) {
                trains.Add(train);
                numTrains = trains.Count;
            }
        }

        public void RemoveStationTrain(Train train) {
            if (trains.Contains(train)) {
                trains.Remove(train);
                numTrains = trains.Count;
            }
        }

        public override void DataChanged(SerializeType type) {
            if (type == SerializeType.Static) {
                changedData = true;
            }
        }
    }
}
