// Stand-in for Code Stage Anti-Cheat Toolkit's SpeedHackDetector: game time here is the engine
// stand-in's own, so no speed hack is ever detected and the callback never fires.
using System;

namespace CodeStage.AntiCheat.Detectors
{
    public static class SpeedHackDetector
    {
        public static void StartDetection(Action callback) { }
    }
}
