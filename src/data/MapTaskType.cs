/*
 * Kinds of map task, with MetropolisQuest as the default, 0.
 */
namespace meldenex.data{
    public enum MapTaskType{
        MetropolisQuest,
        PassengerTransfer,
        AreaUnlock,
        TechUnlock,
    }
}
