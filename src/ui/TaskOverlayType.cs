/*
 * Task overlay modes, with None as the default, 0.
 */
namespace meldenex.ui {
    public enum TaskOverlayType {
        None,
        Tutorial,
        TrainTutorial,
    }
}
