/*
 * Supported platforms; Android is the only member, so it is also the default.
 */
namespace meldenex.data {
    public enum PlatformType {
        Android,
    }
}
