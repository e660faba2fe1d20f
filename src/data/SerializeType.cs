/*
 * Selects which category of data an ISerializable call handles; Static is the default.
 */
namespace meldenex.data{
    public enum SerializeType{
        Static,
        Dynamic,
        Storage,
    }
}
