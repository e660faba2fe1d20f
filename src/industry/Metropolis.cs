/*
 * Models a city building that consumes one quest resource at a time instead of producing. It
 * tracks two separate counters: level, the number of completed quests, and baseLevel, raised by
 * timed upgrades. SetTask picks a resource and quantity from a fixed quest order or at random by
 * level, asks the quest system for a task and its rewards, and keeps the remaining amount in
 * ingredient1. AddResource counts that amount down, and Complete closes the quest and raises
 * level. TickUpdate drives the upgrade countdown and per-tick card income. Most mutators set
 * dataUpdated and flag a snapshot, and Deserialize rebuilds the current task through LoadTask.
 */
using System;
using System.Collections.Generic;
using meldenex.assets;
using meldenex.assets.values;
using meldenex.control;
using meldenex.data;
using meldenex.data.location;
using meldenex.industry.cards;
using meldenex.resources;
using meldenex.tasks.task;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

namespace meldenex.industry {
    public class Metropolis : FactoryBuilding {
        /// <summary>
        /// Set by DataUpdated whenever visible state changes; nothing in this class clears it.
        /// </summary>
        public bool dataUpdated;

        /// <summary>
        /// Percent from an AreaCoins card, 1 otherwise; the area recomputes its boost whenever this
        /// changes.
        /// </summary>
        public float cardCoinBoost;
        public float cardProdBoost;
        public int techBoost;

        public double xp;
        /// <summary>
        /// XP threshold for the current baseLevel, looked up from quest values whenever baseLevel
        /// changes.
        /// </summary>
        public double requieredXp;

        /// <summary>
        /// Grows by the new quest level on each Complete; for example, finishing the quest that
        /// reaches level 4 adds 4.
        /// </summary>
        public int engineers;

        public int friendliness;

        public bool upgrading;

        public bool taskComplete;

        /// <summary>
        /// Remaining upgrade countdown; TickUpdate lowers it by one per call while upgrading is
        /// true.
        /// </summary>
        public int upgradeTime;

        public MetropolisQuestsType questsType;

        public MetropolisTask task;

       /// <summary>
       /// Quest levels at which Complete grants a key.
       /// </summary>
       public static byte KeyLevel1 = 10;
       public static byte KeyLevel2 = 25;

        /// <summary>
        /// Set by EndUpgrade and cleared by the first read of justUpgraded.
        /// </summary>
        private bool _justUpgraded;

        private string stringData;
        private string stringDynamicData;

        /// <summary>
        /// The city is named from the map's name list by area level, falling back to "City N" when
        /// the list is too short or the lookup throws. It starts with no quest (level 0) at
        /// baseLevel 1, and the quest type is rolled once here and then kept through serialization.
        /// </summary>
        public Metropolis(Tile tile) : base(tile, new FactoryResource(ResourceType.NULL, 1)) {
            type = BuildingType.Metropolis;

            try {
                if (tile.area.level >= tile.area.map.mapValues.cityNames.Length) {
                    name = "City " + tile.area.level;
                }
                else {
                    name = tile.area.map.mapValues.cityNames[tile.area.level];
                }
            } catch (Exception) {
                name = "City " + tile.area.level;
            }
            factoryResource.SetIngredients(ResourceType.NULL, 1, ResourceType.NULL, 1);

            questsType = RandomQuestsType();

            taskComplete = false;
            baseLevel = 1;
            friendliness = 1;
            techBoost = 0;
            level = 0;
            cardCoinBoost = 1;
            cardProdBoost = 1;
            xp = 0;
            requieredXp= tile.area.map.mapValues.questValues.GetRequiredXP(baseLevel);

            resourceTypes = new System.Collections.Generic.List<ResourceType> {
                factoryResource.ingredient1.type
            };
        }

        /// <summary>
        /// One-shot flag that returns true only on the first read after EndUpgrade; every later
        /// read returns false until the next upgrade ends.
        /// </summary>
        public bool justUpgraded {
            get {
                if (_justUpgraded) {
                    _justUpgraded = false;

                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Area-wide cards write into the area: AreaCoins goes through cardCoinBoost and
        /// UpdateBoost, and AreaProduction goes straight into productionBoost. Other card types act
        /// only where other methods check the active card.
        /// </summary>
        public override void ActivateCard(Card card) {
            base.ActivateCard(card);

            if (card.cardData.boostType == CardBoostType.AreaCoins) {
                cardCoinBoost = card.percent;
                tile.area.UpdateBoost();
            }
            else if (card.cardData.boostType == CardBoostType.AreaProduction) {
                tile.area.productionBoost = card.percent;
            }

            DataChanged(SerializeType.Static);
        }

        /// <summary>
        /// Resets to 1 only the values ActivateCard changed for this card type.
        /// </summary>
        public override void DeactivateCard(Card card) {
            base.DeactivateCard(card);

            if (card.cardData.boostType == CardBoostType.AreaCoins) {
                cardCoinBoost = 1;
                tile.area.UpdateBoost();
            }
            else if (card.cardData.boostType == CardBoostType.AreaProduction) {
                tile.area.productionBoost = 1;
            }

            DataChanged(SerializeType.Static);
        }

        public void DataUpdated() {
            dataUpdated = true;
        }

        /// <summary>
        /// Applies TickUpdate's card income and specialCash effects secondsToTravel times in one
        /// step. For example, a CoinBoost amount of 2 over 60 seconds adds 2 * 1000000 * 60 =
        /// 120,000,000 cash. It does not advance an upgrade; WrapUpgrade handles that.
        /// </summary>
        public void JumpTime(int secondsToTravel) {
            if (hasCard) {
                if (card.cardData.boostType == CardBoostType.CoinBoost) {
                    tile.area.map.AddCash(card.cardData.amount * 1000000L * secondsToTravel);
                }
                else if (card.cardData.boostType == CardBoostType.TechEarner) {
                    // The long cast keeps amount times seconds from being computed in int range.
                    GameControl.game.map.techPoints += (long) card.cardData.amount * secondsToTravel;
                }
            }

            if (tile.area.map.planet != Planet.Earth) {
                tile.area.map.specialCash += secondsToTravel;
            }
        }

        /// <summary>
        /// The upgrade ends when the countdown reaches zero, or on the first tick when the
        /// removeAds flag is set.
        /// </summary>
        public override void TickUpdate() {
            if (upgrading) {
                upgradeTime--;

                if (upgradeTime <= 0 || GameControl.game.gameData.removeAds) {
                    EndUpgrade();
                }

                // Flags the area's dynamic building data on every tick an upgrade runs, since
                // upgradeTime is part of the dynamic snapshot.
                tile.area.buildingsDynChanged = true;
                DataUpdated();
                DataChanged(SerializeType.Dynamic);
            }

            if (tile.area.map.planet != Planet.Earth) {
                tile.area.map.specialCash++;
            }

            if (hasCard) {
                if (card.cardData.boostType == CardBoostType.CoinBoost) {
                    tile.area.map.AddCash(card.cardData.amount * 1000000L);
                }
                else if (card.cardData.boostType == CardBoostType.TechEarner) {
                    GameControl.game.map.techPoints += card.cardData.amount;
                }
            }
        }

        /// <summary>
        /// A Level card replaces the lookup with amount * 60, so 5 gives 300. Otherwise the time
        /// for the next baseLevel comes from quest values.
        /// </summary>
        public void StartUpgrade() {
            upgrading = true;
            if (hasCard && card.cardData.boostType == CardBoostType.Level) {
                upgradeTime = card.cardData.amount * 60;
            }
            else {
                upgradeTime = GameControl.game.map.mapValues.questValues.GetUpgradeTime(baseLevel + 1);
            }

            tile.OnTileUpdate();
            DataUpdated();
            DataChanged(SerializeType.Dynamic);
        }

        /// <summary>
        /// IncreaseLevel raises baseLevel, not the quest level, and refreshes requieredXp.
        /// </summary>
        public void EndUpgrade() {
            _justUpgraded = true;
            upgrading = false;

            IncreaseLevel(1);
            DataChanged(SerializeType.Dynamic);
        }

        /// <summary>
        /// Subtracts elapsed time from a running upgrade without ending it. If the countdown drops
        /// to zero or below, the next TickUpdate decrements it again and calls EndUpgrade.
        /// </summary>
        public void WrapUpgrade(int remaining) {
            if (upgrading) {
                upgradeTime -= remaining;
            }
        }

        /// <summary>
        /// Deliveries of the current quest type count ingredient1.quantity down, and reaching zero
        /// or below completes the task. For example, 50 remaining and a delivery of 60 leaves -10
        /// and calls Complete. Other types and NULL are ignored.
        /// </summary>
        public override void AddResource(ResourceType type, long amount) {
            if (type == ResourceType.NULL) return;

            if (factoryResource.ingredient1.type == type) {
                factoryResource.ingredient1.quantity -= amount;

                if (factoryResource.ingredient1.quantity <= 0) {
                    Complete();
                }
                DataUpdated();
                DataChanged(SerializeType.Dynamic);
            }
        }

        public override bool HasProductionType(ResourceType type) {
            return false;
        }

        public override void UpdateValues() {
        }

        public override void Produce() {
        }

        /// <summary>
        /// Adds XP without comparing it to requieredXp; only the static snapshot is flagged.
        /// </summary>
        public void AddXP(double amount) {
            xp += amount;
            tile.area.buildingsStaticChanged = true;
            DataUpdated();
            DataChanged(SerializeType.Static);
        }

        /// <summary>
        /// Subtracts the amount from engineers and flags the area's static building data.
        /// </summary>
        public void RemoveEngineers(int amount) {
            engineers -= amount;
            tile.area.buildingsStaticChanged = true;
            DataUpdated();
        }

        /// <summary>
        /// A new task is generated from scratch. Otherwise the saved resource type and remaining
        /// quantity are passed in, so SetTask rebuilds the same quest around the stored progress.
        /// </summary>
        public void LoadTask(bool newTask) {
            if (newTask)
                SetTask(true);
            else
                SetTask(false, factoryResource.ingredient1.type, factoryResource.ingredient1.quantity);
        }

        /// <summary>
        /// Builds the current quest. A resourceType of NULL means one must be chosen, and a
        /// quantity of -1 means no amount is stored. A QuestRequirements card scales both the
        /// difficulty multiplier and a forced quantity by its percent.
        /// </summary>
        public void SetTask(bool newTask, ResourceType resourceType = ResourceType.NULL, long quantity = -1) {
            taskComplete = false;
            long questQuantity;

            // level / 5 is integer division, so level 12 gives 2. With area level 3, that feeds 6
            // into CalculateMultiplier with base 1.05.
            int numLosses = Mathf.FloorToInt(level / 5); //One loss per 5 levels
            float multiplier = (float) Values.CalculateMultiplier(1.05f, 1, numLosses * tile.area.level);
            if (hasCard && card.cardData.boostType == CardBoostType.QuestRequirements) {
                multiplier *= card.percent;
            }

            MapValues map = tile.area.map.mapValues;
            bool forced = false;

            //Determine resource type and quantity
            if (resourceType == ResourceType.NULL) {
                //If Normal and we have a custom quest available.
                if (questsType == MetropolisQuestsType.Normal && level < map.questValues.questsOrder.Count) {
                    // level is below the order's count here, so the modulo leaves it unchanged;
                    // level 3 picks the fourth entry.
                    QuestTypeQuantity costTypeQuantity = map.questValues.questsOrder[level % map.questValues.questsOrder.Count];
                    resourceType = costTypeQuantity.type;
                    questQuantity = costTypeQuantity.quantity;

                    //Check if we havent created a task before
                    //Then force the amount required.
                    if (quantity == -1) {
                        // A forced quest uses the table quantity rather than the quest system's
                        // own; for example, 200 with a 0.8 card becomes 160.
                        quantity = costTypeQuantity.quantity;


                        //Multiply
                        if (hasCard &&
                            card.cardData.boostType == CardBoostType.QuestRequirements) {
                            quantity = (long) (quantity * card.percent);
                        }

                        forced = true;
                    }
                }
                else {
                    // Starting and OnlySecondary cities, and Normal cities past the end of the
                    // order, get a random type by level. The current ingredient type is passed in
                    // as well.
                    resourceType = map.questValues.GetRandomTypeBasedOnLevel(map, level, questsType, factoryResource.ingredient1.type);
                }
            }

            //Get Task
            GameControl.game.taskControl.quests.GetMetropolisTask(ref task, multiplier, map.questValues.GetEntry(resourceType), resourceType);
            // For a forced quest, the table quantity overrides the one GetMetropolisTask chose,
            // before rewards are computed from it.
            if (questsType == MetropolisQuestsType.Normal && forced) {
                task.quantity = quantity;
            }

            //Calculate rewards based on required quantity
            GameControl.game.taskControl.quests.UpdateTaskRewards(task, level, map.techValues.resources[task.resourceType].baseValue);

            task.metropolis = this;

            //Multipliers
            task.cashReward *= tile.area.boost;
            // Cash reward is scaled by the area boost and then by the gold multiplier; for
            // example, 100 × 1.5 × 2 = 300.
            task.cashReward *= GameControl.game.gameData.boostGoldMultiplier;

            if (hasCard) {
                if (card.cardData.boostType == CardBoostType.QuestReward) {
                    task.cashReward *= card.percent;
                }

                if (card.cardData.boostType == CardBoostType.QuestsXP) {
                    task.xpReward = (long) (task.xpReward * card.percent);
                }
            }

            //Fix required quantity
            questQuantity = task.quantity;
            // questQuantity keeps the task's full amount for quantityTotal. A positive stored or
            // forced quantity then replaces task.quantity, so the task reports what remains.
            if (quantity > 0) {
                task.quantity = quantity;
            }

            //Load stored quantity if possible
            if (newTask) {
                // A new task copies its type into ingredient1, with the remaining amount as
                // quantity and the full amount as quantityTotal.
                factoryResource.ingredient1.type = task.resourceType;
                factoryResource.ingredient1.quantity = task.quantity;
                factoryResource.ingredient1.quantityTotal = questQuantity;
            }
            else if (factoryResource.ingredient1.quantity <= 0) {
                // Reached only when reloading a quest with nothing left. It takes the task's
                // amount, or 1 when that is below 1, so the remainder never starts at zero or
                // below.
                if (task.quantity >= 1) {
                    factoryResource.ingredient1.quantity = task.quantity;
                    factoryResource.ingredient1.quantityTotal = questQuantity;
                }
                else {
                    factoryResource.ingredient1.quantity = 1;
                    factoryResource.ingredient1.quantityTotal = 1;
                }
            }

            // resourceTypes[0] mirrors the quest type. The transfer network is then updated for
            // that type, and AddNeighboors is called with this city.
            resourceTypes[0] = factoryResource.ingredient1.type;
            DataUpdated();
            tile.OnTileUpdate();
            tile.area.map.transfer.UpdateTypeTransfers(this, factoryResource.ingredient1.type);
            tile.area.map.transfer.AddNeighboors(this);
            tile.area.buildingsDynChanged = true;
            DataChanged(SerializeType.Dynamic);
        }

        /// <summary>
        /// Requests exactly the remaining quest amount of the quest type, and 0 for anything else.
        /// </summary>
        public override long CraftingRequiredAmount(ResourceType type) {
            if (type == factoryResource.ingredient1.type) {
                return factoryResource.ingredient1.quantity;
            }

            return 0;
        }

        /// <summary>
        /// Guarded by taskComplete, so repeated calls do nothing until SetTask clears the flag.
        /// Transfers to the city are dropped and the quest type becomes NULL, so AddResource
        /// ignores further deliveries. Then level rises by one and engineers grow by the new level.
        /// </summary>
        public void Complete() {
            if (!taskComplete) {
                GameControl.game.map.transfer.RemoveAllTransfers(this, false, true);
                GameControl.game.map.transfer.RemoveResourceType(this, factoryResource.ingredient1.type);

                factoryResource.ingredient1.type = ResourceType.NULL;
                taskComplete = true;
                level++;
                engineers += level;

                // Equality is checked, so each key fires only on the quest that lands exactly on
                // 10 or 25.
                if (level == KeyLevel1 || level == KeyLevel2) {
                    GameControl.game.AddKey();
                }

                task.Complete();

                tile.area.buildingsStaticChanged = true;
                tile.area.buildingsDynChanged = true;

                DataUpdated();
                DataChanged(SerializeType.Dynamic);
            }
        }

        /// <summary>
        /// Clamp keeps friendliness between 1 and 5; at 5, further calls still refresh the tile and
        /// the area.
        /// </summary>
        public void IncreaseFriendliness() {
            friendliness = Mathf.Clamp(friendliness + 1, 1, 5);

            tile.OnTileUpdate();
            tile.area.AreaUpdated();
            tile.area.buildingsStaticChanged = true;

            DataUpdated();
            DataChanged(SerializeType.Static);
        }

        /// <summary>
        /// Adds the given levels to techBoost without a bound and refreshes the area.
        /// </summary>
        public void IncreaseTechBoost(int levels) {
            techBoost += levels;
            tile.area.AreaUpdated();
            tile.area.buildingsStaticChanged = true;

            DataUpdated();
            DataChanged(SerializeType.Static);
        }

        /// <summary>
        /// Ignores buyAmount and raises baseLevel by exactly one, then looks up requieredXp for the
        /// new level.
        /// </summary>
        public override void IncreaseLevel(int buyAmount) {
            baseLevel++;
            requieredXp = GameControl.game.map.mapValues.questValues.GetRequiredXP(baseLevel);

            tile.OnTileUpdate();
            tile.area.AreaUpdated();
            tile.area.buildingsStaticChanged = true;

            DataUpdated();
            DataChanged(SerializeType.Static);
        }

        public void DeliverPassenger() {
            GameControl.game.PassengerDelivered(this);
        }

        /// <summary>
        /// Area 1 always gets Starting quests. Above area 3, Random.Range(0, 6) returns 0 to 5, so
        /// one roll in six gives OnlySecondary. Everything else gets Normal.
        /// </summary>
        public MetropolisQuestsType RandomQuestsType() {
            if (tile.area.level == 1)
                return MetropolisQuestsType.Starting;

            if (tile.area.level > 3) {
                int rand = UnityEngine.Random.Range(0, 6);
                if (rand == 0) {
                    return MetropolisQuestsType.OnlySecondary;
                }
            }

            return MetropolisQuestsType.Normal;
        }

        /// <summary>
        /// Static layout is
        /// id|tileId|name|baseLevel|techBoost|xp|questsType|friendliness|engineers|cardID or "0".
        /// Dynamic layout is id|upgradeTime|level|ingredient type|remaining|total. Deserialize
        /// reads by these positions, so both methods must change together.
        /// </summary>
        public override void Serialize(SerializeType stype, out object data) {
            data = null;

            if (stype == SerializeType.Static) {
                if (changedData) {
                    stringData = string.Empty + id + '|' + tile.id + '|' + name + '|' + baseLevel + '|' + techBoost + '|' + xp + '|' + (int) questsType + '|' +
                                 friendliness + '|' + engineers;

                    stringData += '|' + (hasCard ? card.cardData.cardID : "0");

                    changedData = false;
                }

                data = stringData;
            }
            else if (stype == SerializeType.Dynamic) {
                if (changedDataDyn) {
                    stringDynamicData = string.Empty +
                                        id + '|' +
                                        upgradeTime + '|' +
                                        level + '|' +
                                        (int) factoryResource.ingredient1.type + '|' +
                                        factoryResource.ingredient1.quantity + '|' +
                                        factoryResource.ingredient1.quantityTotal;

                    changedDataDyn = false;
                }

                data = stringDynamicData;
            }
        }

        /// <summary>
        /// Static fields are read from fixed positions. baseLevel is raised to at least 1, and a
        /// negative xp is replaced with 1000 * 1000.
        /// </summary>
        public override void Deserialize(object data, SerializeType type) {
            if (type == SerializeType.Static) {
                string[] parts = data as string[];
                id = Convert.ToInt32(parts[0]);

                name = parts[2];
                baseLevel = Mathf.Max(1, Convert.ToInt32(parts[3]));
                techBoost = Convert.ToInt32(parts[4]);

                xp = Convert.ToDouble(parts[5]);

                questsType = (MetropolisQuestsType) Convert.ToInt32(parts[6]);
                friendliness = Convert.ToInt32(parts[7]);
                engineers = Convert.ToInt32(parts[8]);

                string cardID = parts[9];

                if (cardID != "0") {
                    GameControl.game.cards.ActivateCard(this, cardID);
                }

                // requieredXp is not stored, so it is looked up again for the loaded baseLevel.
                requieredXp = GameControl.game.map.mapValues.questValues.GetRequiredXP(baseLevel);
                DataUpdated();
                if (xp < 0)
                    xp = 1000 * 1000;

                if (id >= IDCOUNT) {
                    IDCOUNT = id + 1;
                }
            }
            else if (type == SerializeType.Dynamic) {
                // Restores the upgrade countdown and quest progress, then rebuilds the task
                // object. A stored type goes through LoadTask(false), which keeps the saved
                // amounts. A NULL type, or any parse or index failure, generates a new quest
                // instead.
                try {
                    string[] parts = data as string[];
                    upgradeTime = Convert.ToInt32(parts[1]);
                    level = Mathf.Max(0, Convert.ToInt32(parts[2]));
                    factoryResource.ingredient1.type = (ResourceType)Convert.ToInt32(parts[3]);
                    factoryResource.ingredient1.quantity = Convert.ToInt64(parts[4]);
                    factoryResource.ingredient1.quantityTotal = Convert.ToInt64(parts[5]);

                    // upgrading is not stored; a positive countdown is taken to mean an upgrade is
                    // in progress.
                    if (upgradeTime > 0) {
                        upgrading = true;
                    }

                    if (factoryResource.ingredient1.type != ResourceType.NULL) {
                        LoadTask(false);
                    }
                    else {
                        LoadTask(true);
                    }
                }
                catch (Exception) {
                    LoadTask(true);
                }
            }

            // Both snapshots are flagged so the next Serialize rebuilds them from the loaded
            // values.
            changedData = true;
            changedDataDyn = true;
        }
    }
}
