/*
 * Two-way data conversion keyed by SerializeType, distinct from
 * System.Runtime.Serialization.ISerializable.
 */
using UnityEngine;
using meldenex.data;

namespace meldenex.serialize{
    // Used for serializing and deserializing data.
    
    public interface ISerializable {

        /// <summary>
        /// The result comes back through an out object.
        /// </summary>
        void Serialize(SerializeType type, out object data);
        void Deserialize(object data, SerializeType type);
        void DataChanged(SerializeType type);
    }
}
