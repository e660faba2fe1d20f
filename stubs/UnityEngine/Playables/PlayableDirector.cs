// Stand-in for Unity's timeline player (UnityEngine.Playables.PlayableDirector): no timeline runs;
// it holds whether it was told to play.
namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    public class PlayableDirector : Behaviour
    {
        public PlayState state { get; private set; }
        public void Play() => state = PlayState.Playing;
        public void Stop() => state = PlayState.Paused;
    }
}
