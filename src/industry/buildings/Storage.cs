/*
 * Holds a stock of one resource type with a capacity limit. The limit is a base value times
 * limitBoost, with the base coming either from the storage level through the game values or from
 * the owning building through SetLimit. StoreAmount and RemoveAmount adjust the stock and the
 * isFull flag, and the level, type and stock are saved to a reused dictionary.
 */
using System;
using System.Collections.Generic;
using meldenex.control;
using meldenex.data;
using meldenex.serialize;

namespace meldenex.industry.buildings
{
    public class Storage : ISerializable
    {
        public ResourceType type;
        public int level;
        public double updateCost;

        public float limitBoost;
        public long baselimit;
        public long limit;
        public long stored;

        /// <summary>
        /// Set by StoreAmount on reaching the limit and cleared only by RemoveAmount and SetLimit.
        /// </summary>
        public bool isFull;
        public bool unlimited;

        private bool changedData;

        private Dictionary<string, object> dictionary = new Dictionary<string, object>();

        public Storage(ResourceType type)
        {
            this.type = type;
            baselimit = 0;
            limit = 0;
            stored = 0;
            limitBoost = 1;
            SetLevel(1);
            DataChanged(SerializeType.Dynamic);
        }

        public void SetLevel(int level)
        {
            this.level = level;
            SetLimit(GameControl.game.values.GetStorageLimit(level));
            DataChanged(SerializeType.Dynamic);
        }

        /// <summary>
        /// A boost above 1 is applied to the current base limit. A boost of 1 or less resets the
        /// base to the level's table limit, replacing any limit a building set through SetLimit
        /// until it sets one again.
        /// </summary>
        public void SetLimitBoost(float boost)
        {
            limitBoost = boost;
            if(boost > 1)
                SetLimit(baselimit);
            else
                SetLevel(level);
        }

        public void SetLimit(long limit)
        {
            isFull = false;
            baselimit = limit;
            try
            {
                // If the boosted limit overflows, for example a base near long.MaxValue with boost
                // 2, it is clamped to long.MaxValue.
                this.limit = checked((long)(limit * limitBoost));
            }
            catch (OverflowException)
            {
                this.limit = long.MaxValue;
            }
        }

        public void UpdateValues(float costBoost)
        {
            updateCost = GameControl.game.values.GetStorageUpdateCost(GameControl.game.GetBuyAmount(level), level);
            // A negative cost is replaced by long.MaxValue; a costBoost of 1 leaves it as is.
            if (updateCost < 0)
                updateCost = long.MaxValue;
            if (costBoost != 1)
                updateCost *= costBoost;
        }

        public void IncreaseLevel(int buyAmount)
        {
            SetLevel(level + buyAmount);
        }

        public void StoreAmount(long amount)
        {
            stored += amount;
            if (stored >= limit)
                isFull = true;
            // A negative amount can lower the stock, but never below zero.
            if (stored < 0)
                stored = 0;
        }

        public void RemoveAmount(long amount)
        {
            isFull = false;
            stored -= amount;
            if (stored < 0)
                stored = 0;
        }

        public void DataChanged(SerializeType type)
        {
            changedData = true;
        }

        public void Serialize(SerializeType stype, out object data)
        {
            data = null;
            // Level and type are rewritten only after a change; the stock is written every time.
            if (changedData)
            {
                dictionary["lvl"] = level;
                dictionary["typ"] = (int)type;
                changedData = false;
            }
            dictionary["val"] = stored;
            data = dictionary;
        }

        public void Deserialize(object rawdata, SerializeType stype)
        {
            Dictionary<string, object> data = rawdata as Dictionary<string, object>;
            object value = null;
            // Missing entries fall back to level 1 and an empty stock; a missing "typ" keeps the
            // current type.
            if (data.TryGetValue("lvl", out value))
                SetLevel(Convert.ToInt32(value));
            else
                SetLevel(1);

            if (data.TryGetValue("val", out value))
                stored = Convert.ToInt64(value);
            else
                stored = 0;

            if (data.TryGetValue("typ", out value))
                type = (ResourceType)Convert.ToInt32(value);
            changedData = true;
        }
    }
}
