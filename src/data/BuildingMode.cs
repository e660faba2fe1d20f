/*
 * Building interaction mode, with Off as the default value, 0.
 */
namespace meldenex.data{
    public enum BuildingMode{
        Off,
        Store,
        Sell,
    }

}
