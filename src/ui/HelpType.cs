/*
 * Help topics, from HowToPlay at 0 to Warehouse at 10.
 */
namespace meldenex.ui{
    public enum HelpType{
        HowToPlay,
        Hints,
        MainScreen,
        Create,
        Extractor,
        Factory,
        Transportation,
        Cities,
        Fabricator,
        Progress,
        Warehouse,
    }
}
