using System;
using System.Collections.Generic;
using meldenex.data;
using meldenex.data.location;
using meldenex.resources;
using meldenex.serialize;

namespace meldenex.industry.transport {
  public struct Cargo : ISerializable {
    public ResourceType type;
    public long amount;

    public Train train;

    public Building source;

    public Tile targetTracks;
    public Building target;

    public bool loading;

    static List<Cargo> _pool = new List<Cargo>();

    public void Setup(TrainStop trainStop, Train train) {
      this.amount = trainStop.amount;

      this.train = train;

      this.type = trainStop.type;

      this.source = trainStop.source;
      this.targetTracks = trainStop.targetTracks;
      this.target = trainStop.target;

      loading = true;
    }

    public void Clear() {
      train = null;

      source = null;
      targetTracks = null;
      target = null;

      loading = false;
    }

    #region ISerializable
    public Dictionary<string, object> Serialize() {
      Dictionary<string, object> item = new Dictionary<string, object>();
      item.Add(Fields.Type, (int)type);
      item.Add(Fields.Value, (int)amount);

      item.Add(Fields.Loading, loading);

      item.Add(Fields.TargetTracks, targetTracks.id);
      item.Add(Fields.Source, source.id);
      item.Add(Fields.Target, target.id);

      return item;
    }

    public void Deserialize(Dictionary<string, object> data) {
      object value = null;

      if (data.TryGetValue(Fields.Type, out value)) {
        type = (ResourceType)Convert.ToInt32(value);
      }

      if (data.TryGetValue(Fields.Value, out value)) {
        amount = Convert.ToInt32(value);
      }

      if (data.TryGetValue(Fields.Loading, out value)) {
        loading = Convert.ToBoolean(value);
      }
    }
    #endregion

    static public Cargo Get(TrainStop cargoStop, Train train) {
      Cargo request;

      if (_pool.Count > 0) {
        request = _pool[0];
        _pool.RemoveAt(0);
      } else {
        request = new Cargo();
      }

      request.Setup(cargoStop, train);

      return request;
    }

    static public void Store(Cargo request) {
      request.Clear();

      _pool.Add(request);
    }
  }
} // namespace meldenex.industry.transport
