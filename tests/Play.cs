// Plays the game as a player would: a scene of its own in a fresh data folder, frames run in
// game time, taps through the game's own buttons and handlers.
using System;
using System.IO;
using System.Linq;
using Host;
using meldenex.control;
using meldenex.data.location;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class Play
    {
        public static string NewFolder() => Path.Combine(Path.GetTempPath(), "meldenex-tests", Guid.NewGuid().ToString("N"));

        /// <summary>Starts the game on the given data folder (a fresh one by default) and waits for its map.</summary>
        public static GameControl Start(string folder = null)
        {
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", folder ?? NewFolder());
            var game = SceneBuilder.Build();
            Run(2);
            Assert.NotNull(game.map);
            return game;
        }

        /// <summary>Ends the tutorial's steps with its Skip button, as a player may.</summary>
        public static void SkipTutorial()
        {
            for (int i = 0; i < 20 && GameControl.game.taskControl.currentTask?.type == meldenex.data.TaskType.Tutorial; i++)
            {
                GameControl.game.uiGame.taskOverlays.Tutorial.Skip.onClick.Invoke();
                Run(0.5f);
            }
        }

        /// <summary>A tap on a button the player can see.</summary>
        public static void Click(UnityEngine.UI.Button button)
        {
            Assert.True(button.gameObject.activeInHierarchy, button.name + " is not shown");
            button.onClick.Invoke();
            Run(0.2f);
        }

        public static void Run(float seconds, float frame = 0.1f)
        {
            for (float t = 0; t < seconds; t += frame) Engine.RunFrame(frame);
        }

        /// <summary>A tap on a map tile, where TouchCamera's tap ends.</summary>
        public static void Tap(Tile tile)
        {
            GameControl.game.OnSelectTile(tile);
            Run(0.2f);
        }

        public static Tile FindTile(Func<Tile, bool> match) =>
            GameControl.game.map.idTiles.Values.First(match);

        /// <summary>An empty explored tile with access and the given resource.</summary>
        public static Tile FreeTile(meldenex.data.ResourceType type) =>
            FindTile(t => t.area.explored && t.hasAccess && !t.hasBuilding && t.resourceType == type);
    }
}
