/*
 * Lists what a rewarded ad can grant; ResumePlay is the default value, 0.
 */
namespace meldenex.data{
    public enum AdRewardType{
        ResumePlay,
        MetropolisReward,
        MetropolisUpgrade,
        Drill,
        Zeppelin,
        Prestige,
        Colonists,
        LaunchPad,
        TVBoost,
        FreePack
    }
}
