/*
 * Building kinds; Extractor is pinned to 0 and the rest follow consecutively, up to SpaceFrame at
 * 10.
 */
namespace meldenex.data{
    public enum BuildingType {
        Extractor = 0,
        Factory,
        Station,
        Tracks,
        Metropolis,
        Unlock,
        LaunchPad,
        Fabricator,
        Warehouse,
        Train,
        SpaceFrame,
    }
}
