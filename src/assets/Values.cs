/*
 * The game's tuning and asset hub. It holds the three planets' values, the art shared by every
 * planet and the current planet's tuning numbers, which SetValues copies in through the planet's
 * Apply. The Get... methods turn those numbers into prices and limits. Every price follows one
 * shape: a base times a rate to the power of a count or level, and a bulk price is the sum of
 * that many successive level prices. Build bots, card removal and the special tech boost are
 * the exceptions noted below.
 */
using System;
using UnityEngine;
using meldenex.assets.values;
using meldenex.data;

namespace meldenex.assets
{
    public class Values : MonoBehaviour
    {
        /// <summary>
        /// Growth per count or level of building prices and of storage, train and city tech
        /// upgrades.
        /// </summary>
        const double CostMultiplier = 1.07;

        /// <summary>
        /// A key, in tech points, on the scale of the tech tree's own prices: 100, growing 1.5
        /// times a step.
        /// </summary>
        const double KeyBaseCost = 100;
        const double KeyCostMultiplier = 1.5;

        /// <summary>
        /// Taking a normal card off a building, in tech points, on the scale of a city's tech
        /// boost.
        /// </summary>
        const double CardRemoveBaseCost = 10;

        public EarthValues earthValues;
        public MarsValues marsValues;
        public AsteroidValues asteroidValues;

        /// <summary>
        /// The current planet's art, set by its Apply.
        /// </summary>
        public IGraphicAssets graphicAssets;
        public ResourceTypeIconAssets resourceIcons;
        public CommonGraphicAssets commonGraphicAssets;
        public UIReplace uireplace;
        public CardValues cards;

        // written by MapValues.Apply
        public float AreaBoostPerLevel;
        public float TechBoostPerLevel;

        public int TrainStorageBase;
        public int TrainStorageAdd;
        public int TrainStorageCost;

        public int StorageBase;
        public int StorageAdd;
        public int StorageCost;

        public int TechBaseCost;
        public int TracksBaseCost;
        public int StationBaseCost;
        public int TrainBaseCost;
        public long WarehouseBaseCost;
        public long FabricatorBaseCost;

        // written by the planet's Apply
        public double LauncherBaseCost;

        // extractor storage: base plus increase per level and unit of production
        public long ExtractorStorageBase;
        public long ExtractorStorageIncrease;

        // factory ingredient storage, in crafting amounts
        public int FactoryCraftingBuffer;

        // special tech, in tech points
        public double TechBoostCost;
        public double TechBuyGoldExhange;
        public double TechColonistsCost;
        public double TechColonistsAmount;

        public void SetValues(MapValues mapValues, bool graphics)
        {
            mapValues.Apply(this, graphics);
        }

        #region rules

        public static double CalculateValue(double baseValue, double multiplier, int level)
        {
            return baseValue * Math.Pow(multiplier, level);
        }

        /// <summary>
        /// The sum of amount successive level prices, from level up to level + amount - 1.
        /// </summary>
        public static double CalculateValueBulk(double baseCost, double multiplier, int amount, int level)
        {
            if (multiplier == 1)
            {
                return baseCost * amount;
            }
            // geometric series: the first price times (m^amount - 1) / (m - 1)
            return CalculateValue(baseCost, multiplier, level) * (Math.Pow(multiplier, amount) - 1) / (multiplier - 1);
        }

        public static double CalculateMultiplier(double rate, double baseValue, int n)
        {
            return CalculateValue(baseValue, rate, n);
        }

        #endregion rules

        #region building prices

        /// <summary>
        /// n counts the new extractor among those of its resource, so the first one costs the
        /// resource's base cost.
        /// </summary>
        public double GetExtractorBaseCost(double resourceBaseCost, int n)
        {
            return CalculateValue(resourceBaseCost, CostMultiplier, n - 1);
        }

        // count is how many are already built, so the first one costs the base cost
        public double GetStationBaseCost(int count)
        {
            return CalculateValue(StationBaseCost, CostMultiplier, count);
        }

        public double GetTracksBaseCost(int count)
        {
            return CalculateValue(TracksBaseCost, CostMultiplier, count);
        }

        public double GetTrainBaseCost(int count)
        {
            return CalculateValue(TrainBaseCost, CostMultiplier, count);
        }

        public double GetWarehouseBaseCost(int count)
        {
            return CalculateValue(WarehouseBaseCost, CostMultiplier, count);
        }

        public double GetLaunchPadBaseCost(int count)
        {
            return CalculateValue(LauncherBaseCost, CostMultiplier, count);
        }

        /// <summary>
        /// Linear: the caller passes the frame's number, tripled where no scaffold is next to it,
        /// and that is the price in build bots, so such a frame costs three times as much.
        /// </summary>
        public double GetBuildBotsBaseCost(int n)
        {
            return n;
        }

        #endregion building prices

        #region upgrades

        // levels start at 1, which holds the base
        public long GetStorageLimit(int level)
        {
            return StorageBase + (long)StorageAdd * (level - 1);
        }

        public double GetStorageUpdateCost(int amount, int level)
        {
            return CalculateValueBulk(StorageCost, CostMultiplier, amount, level);
        }

        public long GetTrainLimit(int level)
        {
            return TrainStorageBase + (long)TrainStorageAdd * (level - 1);
        }

        public double GetTrainUpdateCost(int amount, int level)
        {
            return CalculateValueBulk(TrainStorageCost, CostMultiplier, amount, level);
        }

        /// <summary>
        /// A city's tech boost starts at level 0, so its first level costs TechBaseCost.
        /// </summary>
        public double GetTechCost(int amount, int level)
        {
            return CalculateValueBulk(TechBaseCost, CostMultiplier, amount, level);
        }

        #endregion upgrades

        #region special tech

        /// <summary>
        /// Flat, as the special tech panel enables its boost button: TechBoostCost for each level
        /// bought, whatever the levels already bought.
        /// </summary>
        public double GetTechGoldExchange(int amount, int boostLevels)
        {
            return TechBoostCost * amount;
        }

        // n counts the areas unlocked and the keys held
        public double GetKeyBaseCost(int n)
        {
            return CalculateValue(KeyBaseCost, KeyCostMultiplier, n);
        }

        /// <summary>
        /// Tech points to take a card off a building: the base for a normal card and one more
        /// base for each rarity step above it.
        /// </summary>
        public double CardRemoveCost(CardEntry card)
        {
            return CardRemoveBaseCost * ((int)card.rarity + 1);
        }

        #endregion special tech

        /// <summary>
        /// The Rocket Cola price of each booster the store sells; the server charges the same.
        /// </summary>
        public int GetColaPrice(BoosterType booster)
        {
            switch (booster)
            {
                case BoosterType.ProductionBoost: return 100;
                case BoosterType.TimeCrystals2:   return 10;
                case BoosterType.TimeCrystals24:  return 100;
                case BoosterType.ChangeTile:      return 5;
                case BoosterType.ResetKeep:       return 50;
                case BoosterType.Coins1:          return 10;
                case BoosterType.Coins2:          return 100;
                case BoosterType.Coins3:          return 250;
            }
            return 0;
        }
    }
} // namespace meldenex.assets
