/*
 * Special tech kinds, with Boost as the default, 0.
 */
namespace meldenex.data {
    public enum TechSpecialType{
        Boost,
        Gold,
        Key,
        Colonists
    }

}
