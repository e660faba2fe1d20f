/*
 * Tile with two scaffolding flags. hasScafolding is saved as one extra '|' field appended to the
 * base static data, while canScafold, which AsteroidMap recomputes from neighbors, is not saved.
 */
using UnityEngine;

namespace meldenex.data.location{
    public class AsteroidTile : Tile
    {
        public bool canScafold;
        public bool hasScafolding;

        string stringData;

        public AsteroidTile(TileType type, Coords coords, ResourceType manualResource = ResourceType.NULL) : base(type,coords,manualResource)
        {
            if(type != TileType.AsteroidVoid){
                // Non-void tiles get a random graphic variation from 1 to 5, and void tiles get
                // friendliness 10 instead.
                graphicVariation = Random.Range(1,6);
            }else{
                friendlinessLevel = 10;
            }
            canScafold = false;
            hasScafolding = false;
        }


        public override void Serialize(SerializeType stype, out object data)
        {
            if(stype == SerializeType.Static){
                // The static string is rebuilt only when changedData is set and is otherwise
                // served from stringData, so a scaffolding change needs DataChanged to be saved.
                if(changedData){
                    base.Serialize(stype, out data);
                    stringData = string.Empty + data + '|' + (hasScafolding?1:0);
                    changedData = false;
                }
                data = stringData;
                return;
            }else{
                base.Serialize(stype, out data);
            }
        }

        public override void Deserialize(object data, SerializeType stype)
        {
            base.Deserialize(data, stype);
            if(stype == SerializeType.Static){
                string[] parts = System.Convert.ToString(data).Split('|');
                // Index 7 is the field Serialize appends, which expects the base data in fields 0
                // to 6. A 1 sets the flag, and a 0 leaves it unchanged.
                if(System.Convert.ToInt32(parts[7]) == 1){
                    hasScafolding = true;
                }
            }
        }
    }
}
