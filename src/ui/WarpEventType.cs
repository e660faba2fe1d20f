/*
 * Warp event kinds: Tick or Complete.
 */
namespace meldenex.ui{
    public enum WarpEventType{
        Tick,
        Complete,
    }
}
