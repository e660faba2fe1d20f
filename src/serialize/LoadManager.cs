using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

using meldenex.control;
using meldenex.data;
using meldenex.data.location;
using ObscuredTypes = CodeStage.AntiCheat.ObscuredTypes;

namespace meldenex.serialize {
  public class LoadManager {
    public static float VER = 0.56f;

    public LoadManager() {
    }

    public static void Load(Dictionary<string, object> data) {
      GameControl game = GameControl.game;

      object value;
      if (data.TryGetValue(Fields.Stats, out value)) {
        game.gameData.Deserialize(value as Dictionary<string, object>);
      }

      if (data.TryGetValue(Fields.Earth, out value)) {
        game.maps[MapAreaType.Earth] = new StoryMap((int)(UnityEngine.Random.value * 10000000), MapAreaType.Earth);
        game.SetMap(MapAreaType.Earth, false);
        game.maps[MapAreaType.Earth].Deserialize(value as Dictionary<string, object>);
      }

      if (data.TryGetValue(Fields.Mars, out value)) {
        game.maps[MapAreaType.Mars] = new StoryMap((int)(UnityEngine.Random.value * 10000000), MapAreaType.Mars);
        game.SetMap(MapAreaType.Mars, false);
        game.maps[MapAreaType.Mars].Deserialize(value as Dictionary<string, object>);
      }

      if (data.TryGetValue(Fields.TaskMode, out value)) {
        game.taskControl.SetMode(game.gameData.mapType);
        game.taskControl.Deserialize(value as Dictionary<string, object>);
      }
    }
  }
} // namespace meldenex.serialize
