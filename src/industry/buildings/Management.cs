/*
 * Turns one extractor's production into money and boosted output. SellProduct accumulates earnings
 * in moneyPS until GetMoneyPS reads and clears them, and CalculateProduction applies the
 * production card multiplier.
 */
using meldenex.data;
using meldenex.resources;

namespace meldenex.industry.buildings
{
    public class Management
    {
        public ExtractorBuilding building;
        public double moneyPS;
        public double lastMoneyPS;

        public Resource resource;
        public float sellBoost;
        public float upgradeSellBoost;
        public float productionBoost;

        public Management(ExtractorBuilding building, Resource resource)
        {
            this.building = building;
            this.resource = resource;
            sellBoost = 1;
            upgradeSellBoost = 1;
            productionBoost = 1;
        }

        public void SetLevel(int level)
        {
            // Each level adds half a percent to the sale price, so level 20 gives 1.1.
            upgradeSellBoost = 1 + (level * 0.005f);
        }

        public double SellAmount(long amount)
        {
            return amount * resource.baseValue * upgradeSellBoost * building.tile.area.boost;
        }

        public void SellProduct(long productionPS)
        {
            moneyPS += (SellAmount(productionPS) * sellBoost);
        }

        /// <summary>
        /// Reading resets the accumulator, so each earning is returned by exactly one call.
        /// </summary>
        public double GetMoneyPS()
        {
            lastMoneyPS = moneyPS;
            moneyPS = 0;
            return lastMoneyPS;
        }

        public long CalculateProduction(long productionPS)
        {
            // Truncates toward zero.
            return (long)(productionPS * productionBoost);
        }
    }
}
