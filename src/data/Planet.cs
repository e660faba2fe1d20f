/*
 * Planets in order; None is last at 16, so default(Planet) is Earth, not None.
 */
namespace meldenex.data {
    public enum Planet{
        Earth,
        Mars,
        Asteroids,
        ExoPlanet1,
        ExoPlanet2,
        ExoPlanet3,
        ExoPlanet4,
        ExoPlanet5,
        ExoPlanet6,
        ExoPlanet8,
        ExoPlanet9,
        ExoPlanet10,
        ExoPlanet11,
        ExoPlanet12,
        ExoPlanet13,
        GalaxyCenter,
        None,
    }
}
