/*
 * Holds the short JSON key names of the 0.56 save format as static string fields, one per saved
 * property, for code that reads that format. The class has no instance state: its constructor does
 * nothing and every member is a static field. Several keys are the same strings SaveManager and
 * SaveDataManager write in the current layout, such as "map", "ars", "stg", "trf", "tls", "lvr"
 * and "sts".
 */
using System;

namespace meldenex.serialize.load
{
    class Fields56
    {
        /// <summary>
        /// These three keys are their own lowercase names rather than a three-letter code like most
        /// others.
        /// </summary>
        public static string BIIDC = "biidc";
        public static string TIIDC = "tiidc";
        public static string TRIDC = "tridc";
        public static string AreaType = "art";
        public static string Areas = "ars";
        public static string BaseLevel = "bal";
        public static string BoostMultiplier = "bom";
        public static string BoostTime = "bot";
        public static string Card = "crd";
        public static string Cargo = "crg";
        public static string Cash = "cash";
        public static string CashSession = "cas";
        public static string CashSpecial = "csp";
        public static string Col = "col";
        public static string Crafted1 = "cr1";
        public static string Crafted2 = "cr2";
        public static string Factories = "fac";
        public static string Fabricators = "fbc";
        public static string Friendliness = "frn";
        public static string Crystals = "cry";
        /// <summary>
        /// Planet names are keys in this format, whereas the current layout keys maps by planet
        /// number.
        /// </summary>
        public static string Earth = "earth";
        public static string Mars = "mars";
        public static string HasPath = "hap";
        public static string Id = "id";
        public static string InStation = "ins";
        public static string IsFull = "isf";
        public static string Keys = "kys";
        public static string KeysSession = "kss";
        public static string LastCashSpecial = "lcs";
        public static string LastTimeStamp = "lts";
        public static string LastPrestigeTime = "lpt";
        public static string LaunchPad = "lup";
        public static string Level = "lvl";
        public static string LifeTimeCash = "ltc";
        public static string Loading = "loa";
        /// <summary>
        /// Same "lvr" key that LoadFromStringFull reads to choose a loader.
        /// </summary>
        public static string LoaderVersion = "lvr";
        /// <summary>
        /// Also the name of the single pref whose presence sends LoadLocal down the 0.56 branch.
        /// </summary>
        public static string Map = "map";
        public static string MapStyle = "mst";
        public static string MapType = "mty";
        public static string MapArea = "mat";
        public static string Metropolis = "met";
        public static string Mode = "mod";
        public static string MaxMapArea = "mxa";
        public static string Name = "nme";
        public static string Path = "pat";
        public static string PathI = "pai";
        public static string Extractors = "ext";
        public static string Quantity1 = "qu1";
        public static string Quantity2 = "qu2";
        public static string RawTiles = "rwt";
        public static string Resets = "rss";
        public static string RocketsLaunched = "rol";
        public static string Route = "rot";
        public static string Row = "row";
        public static string SellPS = "sep";
        public static string Seed = "sed";
        public static string ShowIcons = "shi";
        public static string ShowNumbers = "shn";
        public static string Source = "soc";
        public static string SourceTracks = "sot";
        /// <summary>
        /// Same "sts" string that SaveDataManager writes play seconds under.
        /// </summary>
        public static string StartTimeStamp = "sts";
        public static string Stats = "sms";
        public static string Stops = "sps";
        public static string Storage = "stg";
        public static string Target = "tgt";
        public static string TargetTracks = "tat";
        public static string Task = "tsk";
        public static string TaskMode = "tsm";
        public static string TechLevel = "tlv";
        public static string TechPoints = "tep";
        public static string TechTree = "tet";
        public static string TileId = "tid";
        public static string Tiles = "tls";
        public static string TileType = "tty";
        public static string Trains = "trs";
        public static string TrainStations = "tss";
        public static string TrainTracks = "tts";
        public static string Transfers = "trf";
        public static string Type = "typ";
        public static string Type1 = "ty1";
        public static string Type2 = "ty2";
        public static string Value = "val";
        public static string Value2 = "va2";
        public static string Version = "ver";
        public static string Warehouses = "whs";
        public static string X = "x";
        public static string Y = "y";

        /// <summary>
        /// Nothing is stored per instance; every key is reached through the type.
        /// </summary>
        public Fields56()
        {
        }
    }
}
