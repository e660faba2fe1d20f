/*
 * Runs a building that produces one resource each tick and turns that output into stock or money.
 * Produce adds to the produced counter from the level, card boosts and the game, map and area
 * multipliers. TickUpdate then stores or sells that amount depending on the mode, records it in
 * lastTickProduced and clears it. Cards change Management multipliers, the level or the Storage
 * limit, and UpdateValues recalculates upgrade cost, sell boost and storage limit from the level.
 * Changes are flagged through DataChanged so Serialize rebuilds its cached storage string only
 * when needed.
 */
using System;
using meldenex.assets;
using meldenex.control;
using meldenex.data;
using meldenex.data.location;
using meldenex.industry.buildings;
using meldenex.industry.cards;
using meldenex.resources;

namespace meldenex.industry
{
    public class ExtractorBuilding : Building
    {
        public Resource resource;
        public Storage storage;
        public Management management;

        public long produced;
        public long lastTickProduced;

        public bool inScreen;
        public bool superCharge;
        /// <summary>
        /// Counts the remaining supercharged Produce calls. OnSuperCharge sets it to 61, and it is
        /// decremented only on calls where the mode is not Off.
        /// </summary>
        private int superChargeSteps;

        /// <summary>
        /// Cached "id|stored" text that Serialize returns until changedDataStorage is set again.
        /// </summary>
        private string stringData;

        protected bool changedDataStorage;

        public ExtractorBuilding(Tile tile, Resource resource) : base(tile)
        {
            this.resource = resource;
            superCharge = false;
            superChargeSteps = 0;
            storage = new Storage(resource.type);
            management = new Management(this, resource);

            // The name is the resource type's name cut to at most seven characters, followed by
            // the id, so a ten-letter type name keeps its first seven letters.
            string typeName = resource.type.ToString();
            if (typeName.Length > 7)
                typeName = typeName.Substring(0, 7);
            name = typeName + id;
            type = BuildingType.Extractor;

            // Flags every serialize kind; the Storage flag also sets changedDataStorage through
            // the override below.
            DataChanged(SerializeType.Static);
            DataChanged(SerializeType.Dynamic);
            DataChanged(SerializeType.Storage);
        }

        public override void ActivateCard(Card card)
        {
            base.ActivateCard(card);
            // Production and coin cards only set the matching Management multiplier. A Level card
            // multiplies the current level by the card amount, so level 12 with amount 3 becomes
            // 36, and UpdateValues then recalculates cost and storage limit from it.
            if (card.cardData.boostType == CardBoostType.Production)
            {
                management.productionBoost = card.percent;
            }
            else if (card.cardData.boostType == CardBoostType.Level)
            {
                level *= card.cardData.amount;
                UpdateValues();
                DataChanged(SerializeType.Dynamic);
            }
            else if (card.cardData.boostType == CardBoostType.CoinBoost)
            {
                management.sellBoost = card.percent;
            }
            else if (card.cardData.boostType == CardBoostType.Storage)
            {
                // An amount of -1 marks the storage unlimited; any other storage card scales the
                // limit by the card percent.
                if (card.cardData.amount == -1)
                    storage.unlimited = true;
                else
                    storage.SetLimitBoost(card.percent);
            }
            DataChanged(SerializeType.Static);
        }

        public override void DeactivateCard(Card card)
        {
            base.DeactivateCard(card);
            // Each boost goes back to its neutral value: multipliers to 1, level back to
            // baseLevel, and the storage boost to 1, which makes Storage rebuild its limit from
            // its own level.
            if (card.cardData.boostType == CardBoostType.Production)
            {
                management.productionBoost = 1;
            }
            else if (card.cardData.boostType == CardBoostType.CoinBoost)
            {
                management.sellBoost = 1;
            }
            else if (card.cardData.boostType == CardBoostType.Level)
            {
                level = baseLevel;
                UpdateValues();
                DataChanged(SerializeType.Dynamic);
            }
            else if (card.cardData.boostType == CardBoostType.Storage)
            {
                if (card.cardData.amount == -1)
                    storage.unlimited = false;
                else
                    storage.SetLimitBoost(1);
            }
            DataChanged(SerializeType.Static);
        }

        public virtual void OnSuperCharge()
        {
            superCharge = true;
            // Produce multiplies by 100 on each of the next 61 calls in which the building is not
            // Off.
            superChargeSteps = 61;
        }

        public virtual void Produce()
        {
            if (mode == BuildingMode.Off)
                return;

            // Base output is resource.baseProduction times level in int arithmetic. Management
            // applies the production card and truncates, then the game, map and area multipliers
            // are applied and the product is truncated again. Example: base 5, level 4, production
            // boost 1.5 and other multipliers 1 give 20, then 30.
            int currentProduction = resource.baseProduction * level;
            produced += (long)(management.CalculateProduction(currentProduction) * GameControl.game.gameData.boostMultiplier * tile.area.map.boost * tile.area.productionBoost);

            if (superCharge)
            {
                // This multiplies the whole produced counter, including anything carried over, not
                // just this call's increment.
                produced *= 100;
                superChargeSteps -= 1;
                if (superChargeSteps <= 0)
                    superCharge = false;
            }
        }

        public override void IncreaseLevel(int buyAmount)
        {
            // With a Level card active, a purchase raises baseLevel and level is rebuilt as
            // baseLevel times the card amount. Example: baseLevel 10, amount 2 and buying 5 give
            // baseLevel 15 and level 30.
            if(hasCard && card.cardData.boostType == CardBoostType.Level)
            {
                baseLevel += buyAmount;
                level = baseLevel * card.cardData.amount;
                UpdateValues();
            } else
            base.IncreaseLevel(buyAmount);
            DataChanged(SerializeType.Dynamic);
        }

        public override ResourceType GetProductionType()
        {
            return resource.type;
        }

        public override bool HasProductionType(ResourceType type)
        {
            return resource.type == type;
        }

        public void SellAllStorage()
        {
            // Reads the stored amount before removing it so the same count is passed to
            // SellProduct.
            long stored = storage.stored;
            storage.RemoveAmount(stored);
            management.SellProduct(stored);
        }

        public override void TickUpdate()
        {
            // Produce must run first; everything below works on the amount it added.
            Produce();

            if (produced > 0)
            {
                switch (mode)
                {
                    // Store mode sells everything once the storage is already flagged full;
                    // otherwise it stores the output and sells only the excess. Example: limit
                    // 100, stored 90 and produced 25 give stored 115, then 15 is sold and stored
                    // is set back to 100.
                    case BuildingMode.Store:
                        if (storage.isFull)
                        {
                            management.SellProduct(produced);
                        }
                        else
                        {
                            storage.StoreAmount(produced);
                            if (storage.stored > storage.limit)
                            {
                                management.SellProduct(storage.stored - storage.limit);
                                storage.stored = storage.limit;
                            }
                        }
                        break;
                    case BuildingMode.Sell:
                        management.SellProduct(produced);
                        break;
                }
                // Modes other than Store and Sell reach here without storing or selling, but
                // produced is still recorded and cleared.
                lastTickProduced = produced;
                produced = 0;
            }
            else
                lastTickProduced = 0;
            // Refreshed every tick; the storage kind is also flagged every tick, so the cached
            // save string is rebuilt.
            inScreen = GameControl.game.InScreen(tile.coords);
            DataChanged(SerializeType.Storage);
        }

        public override void UpdateValues()
        {
            // Upgrade cost is priced in bulk for the current buy amount from baseLevel, then
            // scaled by a DecreaseCost card's percent.
            int buyamount = GameControl.game.GetBuyAmount(baseLevel);
            updateCost = Values.CalculateValueBulk(resource.baseCost, resource.baseCostMultiplier, buyamount, baseLevel);

            if (hasCard && card.cardData.boostType == CardBoostType.DecreaseCost)
                updateCost *= card.percent;
            management.SetLevel(level);
            // The storage limit grows with level and base production. Checked arithmetic turns an
            // overflow into an exception, and the limit is then set to long.MaxValue.
            try
            {
                storage.SetLimit(checked(GameControl.game.values.ExtractorStorageBase + (GameControl.game.values.ExtractorStorageIncrease * level * resource.baseProduction)));
            } catch (OverflowException)
            {
                storage.SetLimit(long.MaxValue);
            }
        }

        public override void DataChanged(SerializeType type)
        {
            if (type == SerializeType.Storage)
                changedDataStorage = true;
            base.DataChanged(type);
        }


        public override void Serialize(SerializeType stype, out object data)
        {
            // Output storage uses its own "id|stored" string, and only when something is stored;
            // empty storage and every other kind go to the base serializer.
            if (storage.stored != 0 && stype == SerializeType.Storage)
            {
                if (changedDataStorage)
                {
                    stringData = string.Empty + id + '|' + storage.stored;
                    changedDataStorage = false;
                }
                data = stringData;
            }
            else
            {
                base.Serialize(stype, out data);
            }
        }

        public override void Deserialize(object data, SerializeType stype)
        {
            if(stype == SerializeType.Storage)
            {
                // Expects the "id|stored" string already split on '|', as FactoryBuilding passes
                // it, and reads the stored count from index 1.
                string[] values = data as string[];
                storage.stored = Convert.ToInt64(values[1]);
            }
            else
                base.Deserialize(data, stype);
            // Set after any load so the next storage save rebuilds its cached string.
            changedDataStorage = true;
        }
    }
}
