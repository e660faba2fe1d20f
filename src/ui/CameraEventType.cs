/*
 * Camera event kinds: a move or a zoom.
 */
namespace meldenex.ui {
    public enum CameraEventType {
        Moved,
        Zoom,
    }
}
