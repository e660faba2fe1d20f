/*
 * Card pack tiers, with FreePack as the default, 0.
 */
namespace meldenex.data{
  public enum CardPackType{
      FreePack,
      NormalPack,
      EpicPack,
      LegendaryPack,
    }

}
