/*
 * Card rarity tiers in declaration order from Normal (0) to Mythical (4).
 */
namespace meldenex.data{
  public enum CardRarityType{
    Normal,
    Rare,
    Epic,
    Legendary,
    Mythical,
  }
}
