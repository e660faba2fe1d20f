/*
 * Booster kinds, implicitly numbered 0 to 18 in declaration order, with TimeCrystals2 as the
 * default.
 */
namespace meldenex.data{
    public enum BoosterType{
        TimeCrystals2,
        TimeCrystals24,
        DoubleProduction4,
        DoubleProduction24,
        ChangeTile,
        ResetKeep,
        TimeCrystals100,
        InstaReplenish,
        Coins1,
        Coins2,
        Coins3,
        SpecialPack1,
        InstaUpgrade,
        TimeCrystal,
        CoinsAssist,
        ProductionBoost,
        SpecialPack2,
        StarterPack,
        /// <summary>
        /// Adding members after AndroidBeta keeps every existing value unchanged.
        /// </summary>
        AndroidBeta,
    }
}
