using System;
using System.Collections.Generic;
using UnityEngine;
using UObject = UnityEngine.Object;
using meldenex.assets;
using meldenex.data;
using meldenex.data.location;
using meldenex.industry;
using meldenex.reports;
using meldenex.resources;
using meldenex.serialize;
 
namespace meldenex.control {
  public class TechTree : ISerializable {
    const int BaseCost = 100;
    const float BaseMultiplier = 1.5f;

    Dictionary<ResourceType, int> multipliers;
    Array types;

    public TechTree() {
      multipliers = new Dictionary<ResourceType, int>();

      types = Enum.GetValues(typeof (ResourceType));
      Clear();
    }

    public void Clear() {
      for (int i = 0, total = types.Length; i < total; i++) {
        multipliers[(ResourceType)types.GetValue(i)] = 1;
      }
    }

    public int GetMultiplier(ResourceType type) {
      return multipliers[type];
    }

    public int GetTechCost(ResourceType type) {
      return (int)Values.CalculateValue(BaseCost, BaseMultiplier, multipliers[type]);
    }

    public void IncreaseLevel(ResourceType type) {
      double techPointsCost = GetTechCost(type);
      if (GameControl.game.gameData.techPoints >= techPointsCost) {
        multipliers[type] = multipliers[type] + 1;
        GameControl.game.gameData.techPoints -= techPointsCost;
      }
    }

    #region ISerializable
    public Dictionary<string, object> Serialize() {
      Dictionary<string, object> data = new Dictionary<string, object>();

      ResourceType type;
      for (int i = 0, total = types.Length; i < total; i++) {
        type = (ResourceType)types.GetValue(i);
        if (multipliers[type] != 1) {
          data[type.ToString()] = multipliers[type];
        }
      }

      return data;
    }

    public void Deserialize(Dictionary<string, object> data) {
      object value = null;

      ResourceType type;
      for (int i = 0, total = types.Length; i < total; i++) {
        type = (ResourceType)types.GetValue(i);
        if (data.TryGetValue(type.ToString(), out value)) {
          multipliers[type] = Convert.ToInt32(value);
        }
      }
    }
    #endregion
  }
} // namespace meldenex.control
