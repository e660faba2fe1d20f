/*
 * Train UI event kinds, with Create as the default, 0.
 */
namespace meldenex.ui{
    public enum TrainEventType{
        Create,
        Delete,
        Change,
        Update,
        Edit,
        ViewStation,
        DeleteStation,
    }
}
