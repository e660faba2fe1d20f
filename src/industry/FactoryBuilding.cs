/*
 * Turns one or two input resources into an output resource, reusing the extractor's output
 * storage, Management and tick flow. Each ingredient has its own Storage in factoryStorages,
 * filled by AddResource and sized by UpdateValues as the per-tick crafting amount times a buffer
 * factor. Produce works out how many units the stocked ingredients allow, up to the level, and
 * consumes the matching ingredients. It also sets a warning colour and adds the boosted output to
 * produced, which the inherited TickUpdate then stores or sells. Ingredient stocks are saved
 * alongside the base storage data in a reused dictionary.
 */
using System;
using System.Collections.Generic;
using meldenex.control;
using meldenex.data;
using meldenex.data.location;
using meldenex.industry.buildings;
using meldenex.industry.cards;
using meldenex.resources;

namespace meldenex.industry
{
    public class FactoryBuilding : ExtractorBuilding
    {
        /// <summary>
        /// One Storage per ingredient type; stays null when the resource type is NULL.
        /// </summary>
        public Dictionary<ResourceType, Storage> factoryStorages;
        public FactoryResource factoryResource;
        /// <summary>
        /// Amounts of ingredient 1 and 2 consumed per tick at full speed, set by UpdateAmounts.
        /// </summary>
        public long craftingAmount1;
        public long craftingAmount2;

        /// <summary>
        /// Ingredient types this factory asks for, in recipe order; null until InitializeCrafting
        /// finds a first ingredient.
        /// </summary>
        protected List<ResourceType> resourceTypes;

        /// <summary>
        /// Multiplies ingredient use; it is 1 without a Materials card.
        /// </summary>
        private float materialBoost;

        private string stringData;
        private Dictionary<string, object> dictionaryStorage = new Dictionary<string, object>();

        public FactoryBuilding(Tile tile, Resource resource) : base(tile, resource)
        {
            // The cast throws InvalidCastException unless the resource is a FactoryResource.
            factoryResource = (FactoryResource)resource;
            tile.resourceType = resource.type;
            if (resource.type != ResourceType.NULL)
            {
                factoryStorages = new Dictionary<ResourceType, Storage>();
                // Creates the ingredient storages and the request list, then runs UpdateValues to
                // size them.
                InitializeCrafting();

                string typeName = resource.type.ToString();
                if (typeName.Length > 7)
                    typeName = typeName.Substring(0, 7);
                name = typeName + id;
            }
            materialBoost = 1;
            type = BuildingType.Factory;

            DataChanged(SerializeType.Static);
            DataChanged(SerializeType.Dynamic);
            DataChanged(SerializeType.Storage);
        }

        public override void ActivateCard(Card card)
        {
            base.ActivateCard(card);
            // base.ActivateCard has already applied the card to the output storage and Management;
            // a Storage card is applied again here to each ingredient storage.
            if (card.cardData.boostType == CardBoostType.Storage)
            {
                if (card.cardData.amount == -1)
                {
                    factoryStorages[factoryResource.ingredient1.type].unlimited = true;
                    if (factoryResource.doubleIngredients)
                        factoryStorages[factoryResource.ingredient2.type].unlimited = true;
                }
                else
                {
                    factoryStorages[factoryResource.ingredient1.type].SetLimitBoost(card.percent);
                    if (factoryResource.doubleIngredients)
                        factoryStorages[factoryResource.ingredient2.type].SetLimitBoost(card.percent);
                }
            }
            else if (card.cardData.boostType == CardBoostType.Materials)
            {
                // A Materials card changes how much of each ingredient one unit consumes, and
                // UpdateAmounts recomputes the per-tick crafting amounts from it.
                materialBoost = card.percent;
                UpdateAmounts();
            }
        }

        public override void DeactivateCard(Card card)
        {
            // Reverses the ingredient-storage and material effects after the base has reset the
            // output side.
            base.DeactivateCard(card);
            if (card.cardData.boostType == CardBoostType.Storage)
            {
                if (card.cardData.amount == -1)
                {
                    factoryStorages[factoryResource.ingredient1.type].unlimited = false;
                    if (factoryResource.doubleIngredients)
                        factoryStorages[factoryResource.ingredient2.type].unlimited = false;
                }
                else
                {
                    factoryStorages[factoryResource.ingredient1.type].SetLimitBoost(1);
                    if (factoryResource.doubleIngredients)
                        factoryStorages[factoryResource.ingredient2.type].SetLimitBoost(1);
                }
            }
            else if (card.cardData.boostType == CardBoostType.Materials)
            {
                materialBoost = 1;
                UpdateAmounts();
            }
        }

        public override void Produce()
        {
            if (mode == BuildingMode.Off)
                return;

            // The number of output units the stock allows, at most level. Zero means an ingredient
            // is short, so a red warning is set and nothing is consumed.
            long possibleProduction = CalculateBaseProduction(level);

            if (possibleProduction == 0)
            {
                SetWarning(WarningType.Red);
                return;
            }

            ResourceQuantity ingredient1 = factoryResource.ingredient1;
            Storage storage1 = factoryStorages[ingredient1.type];
            if(factoryResource.doubleIngredients)
            {
                ResourceQuantity ingredient2 = factoryResource.ingredient2;
                Storage storage2 = factoryStorages[ingredient2.type];

                // Consumption is units times recipe quantity times materialBoost, truncated;
                // RemoveAmount clamps the stock at zero.
                storage1.RemoveAmount((long)(possibleProduction * ingredient1.quantity * materialBoost));
                storage2.RemoveAmount((long)(possibleProduction * ingredient2.quantity * materialBoost));
                // Yellow marks a tick limited by ingredients rather than by level. Example: level
                // 10, ingredient quantity 2, 14 stored and a crafting amount of 20 give 7 units,
                // so 14 is removed and the warning is yellow.
                if (possibleProduction >= level)
                    SetWarning(WarningType.None);
                else
                    SetWarning(WarningType.Yellow);
            }
            else
            {
                storage1.RemoveAmount((long)(possibleProduction * ingredient1.quantity * materialBoost));
                if (possibleProduction >= level)
                    SetWarning(WarningType.None);
                else
                    SetWarning(WarningType.Yellow);
            }
            // Factory output has no supercharge step, unlike the extractor's Produce.
            produced += CalculateFinalProduction(possibleProduction);
        }

        public long CalculateFinalProduction(long baseProduction)
        {
            // Units times the resource's base production, after Management's production boost and
            // truncation, times the game, map and area multipliers. Example: 7 units, base
            // production 3, boost 1 and multipliers 1 give 21.
            return (long)(resource.baseProduction * management.CalculateProduction(baseProduction) * GameControl.game.gameData.boostMultiplier * tile.area.map.boost * tile.area.productionBoost);
        }

        /// <summary>
        /// Returns how many units the stocks support, limited to baseProduction, which Produce
        /// passes as the level. Stock at or above the crafting amount times ticks counts as full
        /// supply. Below that, the limit is stored divided by recipe quantity using integer
        /// division, and zero stock or a quotient of zero returns 0.
        /// </summary>
        public long CalculateBaseProduction(long baseProduction, int ticks = 1)
        {
            ResourceQuantity ingredient1 = factoryResource.ingredient1;
            Storage storage1 = factoryStorages[ingredient1.type];

            if (storage1.stored == 0)
            {
                return 0;
            }

            long posible1 = baseProduction;

            if (storage1.stored < craftingAmount1 * ticks)
            {
                posible1 = storage1.stored / ingredient1.quantity;

                if (posible1 == 0)
                {
                    return 0;
                }
            }

            if (factoryResource.doubleIngredients)
            {
                ResourceQuantity ingredient2 = factoryResource.ingredient2;
                Storage storage2 = factoryStorages[ingredient2.type];
                if (storage2.stored == 0)
                {
                    return 0;
                }

                long posible2 = baseProduction;
                if (storage2.stored < craftingAmount2 * ticks)
                {
                    posible2 = storage2.stored / ingredient2.quantity;
                    if (posible2 == 0)
                    {
                        return 0;
                    }
                }

                // With two ingredients the scarcer one decides: 7 possible from the first and 4
                // from the second returns 4.
                if (posible1 == baseProduction && posible2 == baseProduction)
                {
                    return baseProduction;
                }

                if (posible1 < posible2)
                    return posible1;
                return posible2;
            }

            if (posible1 == baseProduction)
                return baseProduction;
            return posible1;
        }

        public override List<ResourceType> GetRequestTypes()
        {
            return resourceTypes;
        }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for a type with no ingredient
        /// storage, so deliveries must be for a recipe ingredient. StoreAmount does not cap at the
        /// limit.
        /// </summary>
        public override void AddResource(ResourceType type, long amount)
        {
            factoryStorages[type].StoreAmount(amount);
        }

        /// <summary>
        /// Reports whether the type is one of this recipe's ingredients; NULL and recipes without
        /// ingredients never match.
        /// </summary>
        public override bool HasCraftingRequirement(ResourceType type)
        {
            if (type == ResourceType.NULL)
                return false;
            if (factoryResource.ingredient1 == null)
                return false;
            if (factoryResource.ingredient1.type == type)
                return true;
            if (factoryResource.doubleIngredients)
                return factoryResource.ingredient2.type == type;
            else
                return false;
        }

        /// <summary>
        /// This is the full per-tick consumption at the current level, whatever is already stored,
        /// not a remaining shortfall.
        /// </summary>
        public override long CraftingRequiredAmount(ResourceType type)
        {
            if (factoryResource.ingredient1 == null)
                return 0;
            if (factoryResource.ingredient1.type == type)
                return craftingAmount1;
            if (factoryResource.doubleIngredients && factoryResource.ingredient2.type == type)
                return craftingAmount2;
            return 0;
        }

        /// <summary>
        /// Does nothing for recipes without a first ingredient, leaving resourceTypes null.
        /// </summary>
        protected void InitializeCrafting()
        {
            if (factoryResource.ingredient1 != null)
            {
                AddCraftingStorage(factoryResource.ingredient1.type);

                resourceTypes = new List<ResourceType>();
                resourceTypes.Add(factoryResource.ingredient1.type);
                if (factoryResource.doubleIngredients)
                {
                    AddCraftingStorage(factoryResource.ingredient2.type);

                    resourceTypes.Add(factoryResource.ingredient2.type);
                }
                UpdateValues();
            }
        }

        protected void AddCraftingStorage(ResourceType type)
        {
            // Replaces any storage already held for the type.
            factoryStorages[type] = new Storage(type);
        }

        protected void UpdateAmounts()
        {
            if (factoryResource.ingredient1 == null)
                return;

            // A truncated product: level 10, quantity 3 and materialBoost 0.8 give 24.
            craftingAmount1 = (long)(level * factoryResource.ingredient1.quantity * materialBoost);
            if (factoryResource.doubleIngredients)
                craftingAmount2 = (long)(level * factoryResource.ingredient2.quantity * materialBoost);
        }

        public override void UpdateValues()
        {
            base.UpdateValues();
            UpdateAmounts();

            if (factoryResource.ingredient1 == null)
                return;
            Storage storage = factoryStorages[factoryResource.ingredient1.type];
            // Ingredient capacity is the per-tick amount times FactoryCraftingBuffer; SetLimit
            // applies the storage's own limit boost on top.
            storage.SetLimit(craftingAmount1 * GameControl.game.values.FactoryCraftingBuffer);
            if (factoryResource.doubleIngredients)
            {
                storage = factoryStorages[factoryResource.ingredient2.type];
                storage.SetLimit(craftingAmount2 * GameControl.game.values.FactoryCraftingBuffer);
            }
        }

        public override void Serialize(SerializeType stype, out object data)
        {
            data = null;
            // Static data is the base static string plus the resource type number after '|'. It is
            // cached and rebuilt only when changedData is set.
            if(stype == SerializeType.Static)
            {
                if(changedData)
                {
                    object baseData;
                    base.Serialize(stype, out baseData);
                    stringData = string.Empty + baseData + '|' + (int)resource.type;
                    changedData = false;
                }
                data = stringData;
            }
            else if(stype == SerializeType.Storage)
            {
                // The same dictionary instance is filled and returned on every call. "bas" carries
                // the extractor's storage data when the base returns any, and "cr1" and "cr2"
                // carry the ingredient stocks.
                dictionaryStorage["id"] = id;
                object basedata;
                base.Serialize(stype, out basedata);
                if (basedata != null)
                    dictionaryStorage["bas"] = basedata;
                if (factoryResource.ingredient1 != null)
                {
                    dictionaryStorage["cr1"] = factoryStorages[factoryResource.ingredient1.type].stored;
                    if (factoryResource.doubleIngredients)
                        dictionaryStorage["cr2"] = factoryStorages[factoryResource.ingredient2.type].stored;
                }
                data = dictionaryStorage;
            }
            else
                base.Serialize(stype, out data);
        }

        public override void Deserialize(object rawdata, SerializeType stype)
        {
            Dictionary<string, object> data = rawdata as Dictionary<string, object>;
            object value = null;
            if (stype == SerializeType.Storage)
            {
                // The base expects the "id|stored" form split on '|'.
                if (data.TryGetValue("bas", out value))
                {
                    base.Deserialize(Convert.ToString(value).Split('|'), stype);
                }
                // A failed ingredient conversion is logged through gameSparks, and the load
                // carries on with the values read so far.
                try
                {
                    if (data.TryGetValue("cr1", out value))
                        factoryStorages[factoryResource.ingredient1.type].stored = Convert.ToInt64(value);
                    if (factoryResource.doubleIngredients && data.TryGetValue("cr2", out value))
                        factoryStorages[factoryResource.ingredient2.type].stored = Convert.ToInt64(value);
                } catch(Exception e)
                {
                    GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
                }

            }
            else
            {
                // Other kinds receive the raw data unchanged.
                base.Deserialize(rawdata, stype);
            }
        }
    }
}
