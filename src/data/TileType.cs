/*
 * Terrain tile kinds in Terran, Mars and Asteroids groups, numbered consecutively from 0.
 */
namespace meldenex.data{
    /// <summary>
    /// Terran and Mars hold fifteen members each, five per terrain family, and Terran spans 0 to
    /// 14.
    /// </summary>
    public enum TileType{
        // Terran
        DesertPlain,
        DesertPlants,
        DesertFeatures,
        DesertHills,
        DesertMountain,
        ForestPlain,
        ForestPlants,
        ForestFeatures,
        ForestHills,
        ForestMountain,
        SnowPlain,
        SnowPlants,
        SnowFeatures,
        SnowHills,
        SnowMountain,

        // Mars
        BrownCrater,
        /// <summary>
        /// BrownCrater above is 15, so Mars spans 15 to 29.
        /// </summary>
        BrownDust,
        BrownHills,
        BrownMountains,
        BrownPlain,
        DarkRedCrater,
        DarkRedHills,
        DarkRedMountains,
        DarkRedPlains,
        DarkRedStones,
        RedCrater,
        RedHills,
        RedMountains,
        RedPlains,
        RedRocks,

        // Asteroids
        AsteroidBlue,
        /// <summary>
        /// AsteroidBlue above is 30, so AsteroidVoid is 33.
        /// </summary>
        AsteroidGreen,
        AsteroidRed,
        AsteroidVoid
    }
}
