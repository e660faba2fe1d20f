/*
 * Train warning states, where None is 0 and Error is last at 7.
 */
namespace meldenex.data{
    public enum TrainWarningType{
        None,
        TargetFull,
        TargetAlmostFull,
        NoMaterialsAvailable,
        DisabledStop,
        TrainFull,
        TrainAlmostFull,
        Error
    }

}
