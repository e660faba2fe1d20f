/*
 * Marks a task entry as a goal or a reward; Goal is the default.
 */
namespace meldenex.data{
    public enum TaskEntryType{
        Goal,
        Reward,
    }

}
