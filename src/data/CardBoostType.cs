/*
 * Effects a card can boost, numbered 0 to 19 in order from QuestReward to Teleport.
 */
namespace meldenex.data{
  public enum CardBoostType{
    QuestReward,
    QuestsXP,
    QuestRequirements,
    Level,
    CoinBoost,
    TechEarner,
    AreaCoins,
    AreaProduction,
    Production,
    Storage,
    DecreaseCost,
    UpdateTech,
    ResourcesIncrease,
    ResourcesReplenish,
    ResourcesUnlimited,
    Materials,
    Time,
    Colonists,
    Speed,
    Teleport,
  }

}
