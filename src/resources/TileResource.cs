using System;
using System.Collections.Generic;
using UnityEngine;
using meldenex.control;
using meldenex.data;
using meldenex.industry;
using meldenex.reports;
using meldenex.serialize;

namespace meldenex.resources {
  public class TileResource : ISerializable {
    public ResourceType type;
    public long remainingDeposits;
    public long totalDeposits;
    public bool depleted;

    public bool unlimited;

    public TileResource(ResourceType type, long deposits) {
      this.type = type;
      this.totalDeposits = deposits;
      remainingDeposits = deposits;
      depleted = false;
      unlimited = deposits == -1;
    }

    public void IncreaseDepositsCard(float percent) {
      remainingDeposits += (long)(totalDeposits * percent) - totalDeposits;
      depleted = false;
    }

    public void RemoveDepositsCard(float percent) {
      remainingDeposits -= (long)(totalDeposits * percent) - totalDeposits;
      if (remainingDeposits <= 0) {
        depleted = true;
        remainingDeposits = 0;
      }
    }

    public void SetUnlimited(bool state) {
      unlimited = state;
      depleted = false;
      remainingDeposits = totalDeposits;
    }

    public bool DepleteResource(long amount) {
      // unlimited resources never get depleted
      if (unlimited) {
        return false;
      }

      // if already depleted we are done!
      if (depleted) {
        return true;
      }

      // update remaining deposits
      remainingDeposits -= amount;

      // if remaining depocits reach zero or below, we are depleted
      if (remainingDeposits <= 0) {
        depleted = true;
        remainingDeposits = 0;

        // log depleted resource event
        GameControl.game.gameSparks.LogEvent(
          "Depleted",
          new Dictionary<string, object>() { { "ResourceType", type } });
      }

      return depleted;
    }

    #region ISerializable
    public Dictionary<string, object> Serialize() {
      Dictionary<string, object> data = new Dictionary<string, object>();
      data.Add(Fields.Type, (int)type);
      data.Add(Fields.Value, remainingDeposits);
      data.Add(Fields.Value2, totalDeposits);
      return data;
    }

    public void Deserialize(Dictionary<string, object> data) {
      object value = null;
      if (data.TryGetValue(Fields.Type, out value)) {
        type = (ResourceType)Convert.ToInt32(value);
      }

      if (data.TryGetValue(Fields.Value, out value)) {
        remainingDeposits = Convert.ToInt64(value);
      }

      if (data.TryGetValue(Fields.Value2, out value)) {
        totalDeposits = Convert.ToInt64(value);
      }

      unlimited = remainingDeposits == -1;
    }
    #endregion
  }
} // namespace meldenex.resources
