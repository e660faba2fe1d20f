/*
 * Building floor kinds, with Management as the default, 0.
 */
namespace meldenex.ui{
    public enum FloorType{
        Management,
        Production,
        Storage,
        Crafting,
        Transport,
    }

}
