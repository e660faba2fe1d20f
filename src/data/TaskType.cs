/*
 * Task categories, with Tutorial as the default, 0.
 */
namespace meldenex.data{
    public enum TaskType{
        Tutorial,
        Task,
        Map,
        Metropolis,
    }
}
