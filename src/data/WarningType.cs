/*
 * Warning levels, where None is 0 and Off follows the colours at 4.
 */
namespace meldenex.data{
    public enum WarningType{
        None,
        Green,
        Yellow,
        Red,
        Off,
    }

}
