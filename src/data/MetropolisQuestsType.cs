/*
 * Quest set variants for a metropolis, with Starting as the default, 0.
 */
namespace meldenex.data{
    public enum MetropolisQuestsType{
        Starting,
        Normal,
        OnlyRaw,
        OnlySecondary
    }

}
