/*
 * Shop pages, with Boosters as the default, 0.
 */
namespace meldenex.ui{
    public enum ShopPage{
        Boosters,
        Packs,
        Coins,
        Cola,
        SmarteX,
        DailyX,
    }
}
