using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using meldenex.data;
using meldenex.reports;
using meldenex.resources;
using meldenex.serialize;
using meldenex.ui;
using meldenex.control;

namespace meldenex.resources {
  public class BuildingResource : ISerializable {
    public int id;
    public ResourceType type;
    public int quantity;

    public BuildingResource(ResourceType type, int quantity = -1, int id = -1) {
      this.id = id;
      this.type = type;
      this.quantity = quantity;
    }

    #region ISerializable
    public Dictionary<string, object> Serialize() {
      Dictionary<string, object> data = new Dictionary<string, object>();
      data.Add(Fields.Id, id);
      data.Add(Fields.Type, (int)type);
      data.Add(Fields.Value, quantity);

      return data;
    }

    public void Deserialize(Dictionary<string, object> data) {
      object value = null;
      if (data.TryGetValue(Fields.Id, out value)) {
        id = Convert.ToInt32(value);
      }

      if (data.TryGetValue(Fields.Value, out value)) {
        quantity = Convert.ToInt32(value);
      }
    }
    #endregion
  }
} // namespace meldenex.resources
