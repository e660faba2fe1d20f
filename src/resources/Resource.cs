/*
 * One row of a planet's resource table (TechTreeValues): what a unit sells for (baseValue), how
 * many units a building makes per level (baseProduction), what the building costs (baseCost) and
 * how fast its upgrade costs grow (baseCostMultiplier). Crafted resources are FactoryResources,
 * which also hold their ingredients.
 */
using meldenex.data;

namespace meldenex.resources
{
    public class Resource
    {
        public ResourceType type;
        public double baseValue;
        public int baseProduction;
        public double baseCost;
        public double baseCostMultiplier;

        /// <summary>
        /// True only for a FactoryResource, so a caller can cast to it to read the ingredients.
        /// </summary>
        public bool crafted;

        /// <summary>
        /// The parameters follow the table's columns 1 to 4 in order.
        /// </summary>
        public Resource(ResourceType type, double baseValue, int baseProduction, double baseCost, double baseCostMultiplier)
        {
            this.type = type;
            this.baseValue = baseValue;
            this.baseProduction = baseProduction;
            this.baseCost = baseCost;
            this.baseCostMultiplier = baseCostMultiplier;
        }
    }
} // namespace meldenex.resources
