/*
 * Fast-forwards the game by a given number of seconds. Short jumps run the normal map tick once
 * per simulated second. Long jumps tick trains, factories and transfers for a bounded stretch,
 * then scale the rest in bulk. Jump picks the path and starts a coroutine; both coroutines run
 * batches of ticks per frame, raise a Tick event after each batch, and finish with Complete. On
 * the long path, CreateWarpClasses wraps trains, extractors and factories in helper objects that
 * keep per-warp totals. CalculateRemaining scales those totals to the seconds still left, and
 * Clear writes values back and drops the wrappers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using meldenex.data;
using meldenex.data.location;
using meldenex.industry;
using meldenex.industry.transfer;
using meldenex.industry.transport;
using meldenex.ui;

namespace meldenex.control
{
    public class WarpControl
    {
        /// <summary>
        /// Each frame keeps running ticks until the summed Time.deltaTime reaches this value; since
        /// deltaTime is fixed within one frame, a frame of 0.02 s runs 150 ticks before yielding.
        /// </summary>
        public const float TicksLimit = 3;// limit for second ticks during warps
        /// <summary>
        /// Jumps longer than this take the extrapolating path, which stops real ticking once more
        /// than this many seconds have been simulated.
        /// </summary>
        public const int SecondLimit = 1500; // limit when above; start calculating remaining time
        /// <summary>
        /// Total seconds requested by Jump. secondsPassed counts simulated ticks, one per second,
        /// and can end past seconds because a frame's batch is never cut short.
        /// </summary>
        public int seconds;
        public int secondsPassed;
        /// <summary>
        /// Listeners receive Tick after every frame's batch and Complete once at the end of the
        /// warp.
        /// </summary>
        public WarpEvent warpEvent;
        private float _accumulatedDelta;
        private double _cashChange;
        /// <summary>
        /// Cash total for the current jump, reset by Jump and exposed through earnedCash.
        /// </summary>
        private double _earnedCash;

        /// <summary>
        /// Wrappers used only on the long path; CreateWarpClasses fills them and Clear empties and
        /// nulls them.
        /// </summary>
        private List<WarpTrain> trains;
        private List<WarpExtractor> extractorBuildings;
        private List<WarpFactory> craftingBuildings;
        /// <summary>
        /// Factories grouped by the crafted level of their product, in the order of
        /// mapValues.craftedLevels; a factory whose product is in several levels sits in each of
        /// them.
        /// </summary>
        private List<List<WarpFactory>> craftedLevels;
        /// <summary>
        /// True when the jump exceeds SecondLimit; decides whether the end of a run extrapolates or
        /// only reports Complete.
        /// </summary>
        private bool _calculate;
        /// <summary>
        /// One cached yield instruction, reused for every frame wait.
        /// </summary>
        private WaitForEndOfFrame wait = new WaitForEndOfFrame();

        public delegate void WarpEvent(WarpEventType type);

        public double earnedCash
        {
            get { return _earnedCash; }
        }

        public void Jump(int secondsToTravel)
        {
            seconds = secondsToTravel;
            secondsPassed = 0;
            _earnedCash = 0;
            // Every metropolis building receives the full jump length before either simulation
            // path starts.
            var i = GameControl.game.map.metropolisBuildings.Count - 1;
            while (i >= 0)
            {
                GameControl.game.map.metropolisBuildings[i].JumpTime(secondsToTravel);
                i--;
            }
            // Example: 1200 seconds runs all 1200 ticks through WarpFastTime, while 5000 seconds
            // builds wrappers and runs WarpCalcTime with the loop sound.
            _calculate = secondsToTravel > SecondLimit;
            if (_calculate)
            {
                // The wrappers must exist before WarpCalcTime reads their counts on its first
                // frame.
                CreateWarpClasses();
                GameControl.game.StartCoroutine(WarpCalcTime());
                GameControl.game.soundControl.Play(Sounds.TimeLoop);
            }
            else
            {
                GameControl.game.StartCoroutine(WarpFastTime());
            }
        }
        
        /// <summary>
        /// Short-jump path that runs the full map tick for every simulated second and adds the
        /// map's per-second money to the total on each tick.
        /// </summary>
        private IEnumerator WarpFastTime()
        {
            yield return wait;
            Map map = GameControl.game.map;
            try
            {
                do
                {
                    _accumulatedDelta = 0;
                    do
                    {
                        // An exception in one tick is logged and the loop continues, so one
                        // failing second does not end the warp.
                        try
                        {
                            map.TickUpdate();
                        }
                        catch (Exception e)
                        {
                            GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
                        }
                        _earnedCash += map.moneyPS;
                        _accumulatedDelta += Time.deltaTime;
                        secondsPassed++;
                    } while (_accumulatedDelta < TicksLimit);
                    if (warpEvent != null) warpEvent(WarpEventType.Tick);
                    yield return wait;
                } while (secondsPassed < seconds);
            }
            finally
            {
                // The finally block also runs if an exception escapes the loop outside the inner
                // try, such as one thrown by a Tick listener.
                if (_calculate)
                {
                    CalculateRemaining();
                }
                else
                {
                    if (warpEvent != null) warpEvent(WarpEventType.Complete);
                }
            }
            yield return wait;
        }

        /// <summary>
        /// Long-jump path that ticks only the wrapped trains, the running factories and the
        /// transfer system, without the full map tick. It stops once just over SecondLimit seconds
        /// have passed and hands the rest to CalculateRemaining.
        /// </summary>
        private IEnumerator WarpCalcTime()
        {
            yield return wait;
            // Last indices are read once, since the wrapper lists stay fixed until Clear runs
            // after the loop.
            int trainsLength = trains.Count - 1;
            int craftingLength = craftingBuildings.Count - 1;
            do
            {
                _accumulatedDelta = 0;
                do
                {
                    var moneyPS = 0.0;
                    try
                    {
                        var i = trainsLength;
                        while (i >= 0)
                        {
                            var train = trains[i].train;
                            // Idle trains that have a path are restarted every tick, and cargo due
                            // at the current tile is unloaded before factories and transfers run.
                            if (train.stopped && train.hasPath)
                            {
                                train.StartTrip();
                            }
                            train.CheckForUnloadCargo();
                            i--;
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Error in CheckForUnloadCargo");
                        Debug.LogError(e.Message);
                        Debug.LogError(e.StackTrace);
                        GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
                    }
                    var j = craftingLength;
                    for (; j >= 0; j--)
                    {
                        if (craftingBuildings[j].factory.mode == BuildingMode.Off) continue;
                        craftingBuildings[j].TickUpdate();
                    }
                    // Transfers update after factories and before trains move, in the same order
                    // on every tick.
                    GameControl.game.map.transfer.TickUpdate();
                    try
                    {
                        var i = trainsLength;
                        while (i >= 0)
                        {
                            trains[i].TickUpdate();
                            i--;
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Error in Train Tick");
                        Debug.LogError(e.Message);
                        Debug.LogError(e.StackTrace);
                        GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
                    }
                    _earnedCash += moneyPS;
                    _accumulatedDelta += Time.deltaTime;
                    secondsPassed++;
                } while (_accumulatedDelta < TicksLimit);
                if (warpEvent != null) warpEvent(WarpEventType.Tick);
                yield return wait;
                // With a 5000-second jump at 150 ticks per frame, ten frames reach exactly 1500,
                // which is not above the limit, so the loop leaves after the eleventh at 1650,
                // leaving 3350 seconds to extrapolate.
                if (_calculate && secondsPassed > SecondLimit) break;
            } while (secondsPassed < seconds);
            if (_calculate)
            {
                CalculateRemaining();
            }
            else
            {
                if (warpEvent != null) warpEvent(WarpEventType.Complete);
            }
            // The loop sound started in Jump is stopped only here, after extrapolation and the
            // Complete event.
            GameControl.game.soundControl.Stop(Sounds.TimeLoop);
            yield return wait;
        }

        /// <summary>
        /// Applies the seconds left after real ticking in bulk, in a fixed order. Direct transfers
        /// from extractors come first, then one factory pass level by level, then train deliveries
        /// scaled from observed trips. A second factory pass uses the train-delivered inputs, and
        /// metropolis upgrades, cash cleanup and Clear follow.
        /// </summary>
        private void CalculateRemaining()
        {
            var remainingSeconds = seconds - secondsPassed;
            // Nothing is left to extrapolate when ticking reached or passed the target, but cash
            // is still collected and the wrappers released.
            if (remainingSeconds <= 0)
            {
                CalculateRemainingMoney();
                Clear();
                if (warpEvent != null) warpEvent(WarpEventType.Complete);
                return;
            }
            int j, i;
            var trainLength = -1;
            var extractorsLength = extractorBuildings.Count - 1;
            int craftingLength;
            // trainLength stays -1 when trains is null, so the train loop below is skipped.
            if (trains != null) trainLength = trains.Count - 1;
            int levels;
            j = extractorsLength;
            for (; j >= 0; j--)
            {
                // Each building's errors are logged on their own, so one failure does not stop the
                // others.
                try
                {
                    var extractor = extractorBuildings[j].extractor;
                    if (extractor.mode == BuildingMode.Off) continue;
                    HandleDirectTransfers(extractor, remainingSeconds);
                }
                catch (Exception e)
                {
                    GameControl.game.gameSparks.LogError("ExtractorBuilding: " + e.Message, e.StackTrace);
                }
            }

            levels = craftedLevels.Count;
            j = 0;
            // Levels are walked in ascending order, so within a pass a factory computes after
            // every factory in earlier levels.
            for (; j < levels; j++)
            {
                var currentLevel = craftedLevels[j];
                craftingLength = currentLevel.Count;
                i = 0;
                for (; i < craftingLength; i++)
                {
                    try
                    {
                        currentLevel[i].CalculateProduction(remainingSeconds);
                        HandleDirectTransfers(currentLevel[i].factory, remainingSeconds);
                    }
                    catch (Exception e)
                    {
                        GameControl.game.gameSparks.LogError("WarpFactory1: " + e.Message, e.StackTrace);
                    }
                }
            }

            j = trainLength;
            for (; j >= 0; j--)
            {
                try
                {
                    // Each train adds its average load per trip times the whole trips that fit in
                    // remainingSeconds.
                    trains[j].CalculateAndTransferAmounts(remainingSeconds);
                }
                catch (Exception e)
                {
                    GameControl.game.gameSparks.LogError("trains: " + e.Message, e.StackTrace);
                }
            }

            // Second factory pass, repeating the level walk after train deliveries have filled
            // ingredient storages.
            levels = craftedLevels.Count;
            j = 0;
            for (; j < levels; j++)
            {
                var currentLevel = craftedLevels[j];
                craftingLength = currentLevel.Count;
                i = 0;
                for (; i < craftingLength; i++)
                {
                    try
                    {
                        currentLevel[i].CalculateProduction(remainingSeconds);
                        HandleDirectTransfers(currentLevel[i].factory, remainingSeconds);
                    }
                    catch (Exception e)
                    {
                        GameControl.game.gameSparks.LogError("WarpFactory2: " + e.Message, e.StackTrace);
                    }
                }
            }

            Area area;
            // Areas without a metropolis are skipped; each metropolis upgrades for the remaining
            // seconds.
            foreach (var keyValuePair in GameControl.game.map.idAreas)
            {
                try
                {
                    area = keyValuePair.Value;
                    if (area.hasMetropolis)
                    {
                        area.metropolis.WrapUpgrade(remainingSeconds);
                    }
                }
                catch (Exception e)
                {
                    GameControl.game.gameSparks.LogError("metropolis: " + e.Message, e.StackTrace);
                }
            }
            // Money must be collected before Clear, which nulls the wrapper lists it reads.
            CalculateRemainingMoney();
            Clear();

            if (warpEvent != null) warpEvent(WarpEventType.Complete);
        }



        /// <summary>
        /// For each direct outgoing transfer, moves its per-tick amount scaled to remainingSeconds,
        /// capped by what the target can take and what the source has stored. Example: 4 per tick
        /// over 1000 seconds gives 4000; a Fabricator needing 2500 lowers it to 2500; with 1800
        /// stored, 1800 moves.
        /// </summary>
        private void HandleDirectTransfers(ExtractorBuilding extractor, int remainingSeconds)
        {
            long transferAmount;
            Building building;
            MaterialTransfer trans;
            var outLen = extractor.outLen;
            var transfers = GameControl.game.map.transfer.transfers;
            for (int i = 0; i < outLen; i++)
            {
                // Ids missing from the transfer table and transfers that are not direct are
                // skipped.
                if (transfers.TryGetValue(extractor.outgoing[i], out trans) && trans.direct)
                {
                    building = trans.target;
                    transferAmount = GameControl.game.map.transfer.DirectTransferAmount(trans);
                    if (transferAmount > 0)
                    {
                        switch (building.type)
                        {
                            case BuildingType.Metropolis:
                                transferAmount = Math.Min(transferAmount*remainingSeconds, ((Metropolis) building).factoryResource.ingredient1.quantity);
                                break;
                            // A LaunchPad target keeps the single-tick amount, without scaling or
                            // a cap.
                            case BuildingType.LaunchPad:
                                break;
                            case BuildingType.Fabricator:
                                transferAmount = Math.Min(
                                    transferAmount*remainingSeconds,
                                    ((Fabricator) building).CraftingRequiredAmount(trans.type));
                                break;
                            case BuildingType.Warehouse:
                                transferAmount = Math.Min(
                                    transferAmount*remainingSeconds,
                                    ((Warehouse) building).CraftingRequiredAmount(trans.type));
                                break;
                            default:
                                transferAmount = transferAmount*remainingSeconds;
                                break;
                        }
                        // A target cap of zero or less leaves nothing to move.
                        if (transferAmount > 0)
                        {
                            if (transferAmount > TransferControl.GetStored(trans))
                            {
                                transferAmount = TransferControl.GetStored(trans);
                            }
                            TransferControl.RemoveStored(trans, transferAmount);
                            building.AddResource(trans.type, transferAmount);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only trains with a path are wrapped. Extractors produce for the full jump length here,
        /// while factories are only sorted into crafted levels.
        /// </summary>
        private void CreateWarpClasses()
        {
            Train train;
            var mapTrains = GameControl.game.map.trains;
            trains = new List<WarpTrain>();
            var i = mapTrains.Count - 1;
            while (i >= 0)
            {
                train = mapTrains[i];
                if (train.hasPath)
                {
                    trains.Add(new WarpTrain(train));
                }
                i--;
            }

            var mapExtractors = GameControl.game.map.extractorsBuildings;
            extractorBuildings = new List<WarpExtractor>();
            for (i = mapExtractors.Count - 1; i >= 0; i--)
            {
                var wExtractor = new WarpExtractor(mapExtractors[i]);
                // Uses the full seconds, not the remaining ones, so extractor output for the whole
                // jump is stored or sold before any ticking.
                wExtractor.Calculate(seconds);
                extractorBuildings.Add(wExtractor);
            }

            var craftedLevelCount = GameControl.game.map.mapValues.craftedLevels.Count;
            craftedLevels = new List<List<WarpFactory>>();
            // One empty list per crafted level, so AddFactoryCraftedLevel can index lists by
            // level.
            for (i = 0; i < craftedLevelCount; i++)
            {
                craftedLevels.Add(new List<WarpFactory>());
            }
            var mapFactories = GameControl.game.map.factoryBuildings;
            craftingBuildings = new List<WarpFactory>();
            for (i = mapFactories.Count - 1; i >= 0; i--)
            {
                AddFactoryCraftedLevel(new WarpFactory(mapFactories[i]));
            }
        }

        /// <summary>
        /// Every factory enters craftingBuildings once, and each crafted level whose set holds its
        /// production type. A factory whose type is in no level is ticked but never extrapolated.
        /// </summary>
        private void AddFactoryCraftedLevel(WarpFactory warpFactory)
        {
            var i = GameControl.game.map.mapValues.craftedLevels.Count;
            var j = 0;
            for (; j < i; j++)
            {
                if (GameControl.game.map.mapValues.craftedLevels[j].Contains(
                    warpFactory.factory.GetProductionType()))
                {
                    craftedLevels[j].Add(warpFactory);
                }
            }
            craftingBuildings.Add(warpFactory);
        }

        /// <summary>
        /// Adds each wrapper's accumulated money after selling output above its storage limit, then
        /// trims warehouse storages, which add nothing to earnedCash.
        /// </summary>
        private void CalculateRemainingMoney()
        {
            var i = extractorBuildings.Count - 1;
            while (i >= 0)
            {
                _earnedCash += extractorBuildings[i].CleanUpStorage();
                i--;
            }
            i = craftingBuildings.Count - 1;
            while (i >= 0)
            {
                _earnedCash += craftingBuildings[i].CleanUpStorage();
                i--;
            }
            var storageBuildings = GameControl.game.map.warehouseBuildings;
            for (i = storageBuildings.Count - 1; i >= 0; i--)
            {
                storageBuildings[i].CleanUpStorages();
            }
        }

        /// <summary>
        /// Each wrapper writes its object's values back through UpdateValues before the lists are
        /// dropped, so a later long jump builds fresh wrappers.
        /// </summary>
        private void Clear()
        {
            var i = trains.Count - 1;
            while (i >= 0)
            {
                trains[i].Clear();
                i--;
            }
            i = extractorBuildings.Count - 1;
            while (i >= 0)
            {
                extractorBuildings[i].Clear();
                i--;
            }
            i = craftingBuildings.Count - 1;
            while (i >= 0)
            {
                craftingBuildings[i].Clear();
                i--;
            }
            trains.Clear();
            extractorBuildings.Clear();
            craftingBuildings.Clear();
            craftedLevels.Clear();
            trains = null;
            extractorBuildings = null;
            craftingBuildings = null;
            craftedLevels = null;
        }
    }

    /// <summary>
    /// Holds one extractor and the money it earns during a warp.
    /// </summary>
    class WarpExtractor
    {
        public ExtractorBuilding extractor;
        private double money;

        public WarpExtractor(ExtractorBuilding extractor)
        {
            this.extractor = extractor;
            money = 0;
        }

        public void Calculate(int seconds)
        {
            // One real tick sets lastTickProduced, which is then multiplied by the warp length; 12
            // per tick over 3000 seconds stores or sells 36000.
            extractor.TickUpdate();
            if (extractor.mode == BuildingMode.Store)
            {
                extractor.storage.StoreAmount(extractor.lastTickProduced*seconds);
            }
            else
            {
                money = extractor.management.SellAmount(extractor.lastTickProduced*seconds);
            }
            extractor.inScreen = false;
        }

        public void Clear()
        {
            extractor.UpdateValues();
            extractor = null;
        }

        /// <summary>
        /// Overflow above the storage limit is sold and the store set back to the limit. The return
        /// value is the total earned, including the sale made in Calculate.
        /// </summary>
        internal double CleanUpStorage()
        {
            if (extractor.storage.stored > extractor.storage.limit)
            {
                money += extractor.management.SellAmount(extractor.storage.stored - extractor.storage.limit);
                extractor.storage.stored = extractor.storage.limit;
            }
            return money;
        }
    }

    /// <summary>
    /// Records how much each of a train's transfers loaded over the trips completed during real
    /// ticking, so the load can be scaled to the remaining time.
    /// </summary>
    class WarpTrain
    {
        public Train train;
        /// <summary>
        /// Keyed by transfer id and started at zero for each transfer the train serves.
        /// </summary>
        private Dictionary<int, long> transferAmounts;
        /// <summary>
        /// Trips completed during real ticking.
        /// </summary>
        private int loops;

        public WarpTrain(Train train)
        {
            this.train = train;
            train.inScreen = false;
            loops = 0;
            transferAmounts = new Dictionary<int, long>();
            var i = train.transfers.Count - 1;
            while (i >= 0)
            {
                transferAmounts[train.transfers[i]] = 0;
                i--;
            }
        }

        public void TickUpdate()
        {
            // One path step per simulated second; reaching pathL ends the trip and adds the cargo
            // each transfer carried.
            train.pathI++;
            if (train.pathI >= train.pathL)
            {
                loops++;
                train.StopTrip(false);
                int id;
                long amount;
                TrainCargo cargo;
                var i = train.transfers.Count - 1;
                while (i >= 0)
                {
                    id = train.transfers[i];
                    // Only ids set up in the constructor that also have cargo on the train are
                    // added.
                    if (transferAmounts.TryGetValue(id, out amount) && train.transferCargo.TryGetValue(id, out cargo))
                    {
                        transferAmounts[id] = amount + cargo.amount;
                    }
                    i--;
                }
            }
            else
            {
                train.currenTile = train.path[train.pathI];
                train.CheckForLoadCargo();
            }
        }

        public void Clear()
        {
            train.UpdateValues();
            train = null;
            transferAmounts.Clear();
            transferAmounts = null;
        }

        public void CalculateAndTransferAmounts(int remainingSeconds)
        {
            MaterialTransfer trans;
            // Whole trips that fit in the remaining time; integer division drops a partial trip,
            // so 1000 seconds over a 300-step path gives 3.
            var loops = Mathf.FloorToInt(remainingSeconds/train.pathL);
            int id;
            long totalLoaded;
            var i = train.transfers.Count - 1;
            while (i >= 0)
            {
                id = train.transfers[i];
                if (GameControl.game.map.transfer.transfers.TryGetValue(id, out trans) &&
                    transferAmounts.TryGetValue(id, out totalLoaded))
                {
                    // Average load per observed trip times the remaining trips: 900 over 2 trips
                    // with 3 left gives 450 × 3 = 1350. With no completed trip the divisor is 1,
                    // so the whole observed amount counts as one trip.
                    AddCalculatedAmount(trans, totalLoaded/Math.Max(this.loops, 1)*loops);
                }
                i--;
            }
        }

        private void AddCalculatedAmount(MaterialTransfer stop, long amount)
        {
            // Only transfers whose source is an extractor move anything, capped by what that
            // extractor has stored.
            var extractor = stop.source as ExtractorBuilding;
            if (extractor != null)
            {
                amount = Math.Min(amount, extractor.storage.stored); //Resource check!
                if (amount > 0)
                {
                    extractor.storage.RemoveAmount(amount);
                    stop.target.AddResource(stop.type, amount);
                }
            }
        }
    }

    /// <summary>
    /// Wraps one factory to tick it, sum its per-second money, and compute bulk production for the
    /// remaining seconds.
    /// </summary>
    class WarpFactory
    {
        public FactoryBuilding factory;
        private double money;

        public WarpFactory(FactoryBuilding factory)
        {
            this.factory = factory;
            money = 0;
        }

        public void TickUpdate()
        {
            factory.TickUpdate();
            money += factory.management.GetMoneyPS();
        }

        public void Clear()
        {
            factory.UpdateValues();
            factory = null;
        }

        internal void CalculateProduction(int remainingSeconds)
        {
            if (factory.mode == BuildingMode.Off) return;

            // Production for remainingSeconds with multiplier 1 sets the number of crafts. Each
            // craft removes craftingAmount1 of the first ingredient and, for two-ingredient
            // recipes, craftingAmount2 of the second; 40 crafts at 3 each remove 120.
            var possibleProduction = factory.CalculateBaseProduction(remainingSeconds, 1);
            factory.storage.stored += factory.CalculateFinalProduction(possibleProduction);
            factory.factoryStorages[factory.factoryResource.ingredient1.type].RemoveAmount(possibleProduction*
                                                                                            factory.craftingAmount1);
            if (factory.factoryResource.doubleIngredients)
            {
                factory.factoryStorages[factory.factoryResource.ingredient2.type].
                    RemoveAmount(possibleProduction*factory.craftingAmount2);
            }
        }

        /// <summary>
        /// Output overflow is sold, while ingredient storages above their limit are clamped without
        /// payment.
        /// </summary>
        internal double CleanUpStorage()
        {
            if (factory.storage.stored > factory.storage.limit)
            {
                money += factory.management.SellAmount(factory.storage.stored - factory.storage.limit);
                factory.storage.stored = factory.storage.limit;
            }
            var storage = factory.factoryStorages[factory.factoryResource.ingredient1.type];
            if (storage.stored > storage.limit)
            {
                storage.stored = storage.limit;
            }
            if (factory.factoryResource.doubleIngredients)
            {
                storage = factory.factoryStorages[factory.factoryResource.ingredient2.type];
                if (storage.stored > storage.limit)
                {
                    storage.stored = storage.limit;
                }
            }
            return money;
        }
    }
}
