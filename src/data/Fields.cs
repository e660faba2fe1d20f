/*
 * Holds the separator characters and short string keys used when game and map state is written to
 * and read back from saved data.
 */
namespace meldenex.data
{
    public class Fields
    {
        
        // Serialize
        public const char SEPARATOR = '|';
        /// <summary>
        /// Characters that split serialized fields; Area.Deserialize splits its static record on
        /// SEPARATOR.
        /// </summary>
        public const char COMMA = ',';
        public const string DOT = ".";

        /// <summary>
        /// Keys are matched as exact strings, so changing one means data written under the old key
        /// no longer matches it.
        /// </summary>
        public const string AREA = "ara";
        public const string Areas = "ars";
        public const string Base = "bas";
        public const string BUILD_STATIC = "bst";
        public const string BUILD_DYN = "bdy";
        public const string Crafted1 = "cr1";
        public const string Crafted2 = "cr2";
        public const string DEPOSITS = "dep";
        public const string GameData = "gmd";
        public const string Id = "id";
        public const string Level = "lvl";
        public const string LoaderVersion = "lvr";
        public const string Map = "map";
        public const string MAPDEF = "mpd";
        public const string StartTimeStamp = "sts";
        public const string Storage = "stg";
        public const string TILES = "tls";
        public const string TRACKS = "trs";
        public const string TRAINS = "trn";
        public const string Transfers = "trf";
        public const string Type = "typ";
        public const string Value = "val";
        public const string Version = "ver";
        public const string Warehouses = "whs";
    }
}
