// The start: builds the game's scene and runs the player loop in real time, for the given
// seconds or until stopped. The data folder is GAME_DATA_PATH (by default ~/.meldenex).
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        const float Frame = 1f / 30f;

        public static void Main(string[] args)
        {
            double seconds = args.Length > 0 ? double.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture) : double.PositiveInfinity;
            Console.WriteLine("Data folder: " + Application.persistentDataPath);
            SceneBuilder.Build();
            var clock = Stopwatch.StartNew();
            double ran = 0;
            while (ran < seconds)
            {
                Engine.RunFrame(Frame);
                ran += Frame;
                var ahead = ran - clock.Elapsed.TotalSeconds;
                if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
            }
            Engine.Broadcast("OnApplicationQuit");
        }
    }
}
