/*
 * Kinds of map area, with StartArea as the default, 0.
 */
namespace meldenex.data {
    public enum AreaType{
        StartArea,
        MetropolisArea,
        InfiniteArea,
    }
}
