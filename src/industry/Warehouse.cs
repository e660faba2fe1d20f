/*
 * Keeps a building's per-resource stock as Storage slots in a dictionary, with a list of the same
 * types that every loop uses. AddSlot and RemoveSlot keep the map's transfer graph in step with
 * the slots. Stock comes in through AddAmount or AddResource and leaves through RemoveAmount, or
 * through SellStorage, which turns a whole slot into cash. A card can raise every slot's limit,
 * make slots unlimited, or set the cost factor passed to each Storage's UpdateValues. State is
 * saved as a pipe-separated static string plus a list of slots, and Deserialize needs its Static
 * pass before its Storage pass so the saved card id is known when slots are rebuilt.
 */
using System.Collections.Generic;

using meldenex.data;
using meldenex.control;
using meldenex.resources;
using meldenex.industry.cards;
using meldenex.industry.buildings;
using meldenex.data.location;

namespace meldenex.industry
{
    public class Warehouse : ExtractorBuilding
    {
        /// <summary>
        /// major class to store the resources acquired
        /// Every warehouse can actually store all types of resources, but need a slot to do it.
        /// </summary>

        public Dictionary<ResourceType, Storage> storages;
        /// <summary>
        /// Holds the same keys as storages, and every loop over slots walks this list, so any add
        /// or remove must change both collections together, as AddSlot, RemoveSlot and LoadSlots
        /// do.
        /// </summary>
        public List<ResourceType> storageTypes;
        /// <summary>
        /// Factor handed to each Storage.UpdateValues; it is 1 when no DecreaseCost card is active,
        /// otherwise the card's percent.
        /// </summary>
        private float costBoost;

        /// <summary>
        /// Written into the static save string and read back from it; nothing else in this class
        /// reads it.
        /// </summary>
        public bool main;

        public Warehouse(Tile tile) : base(tile, new FactoryResource(ResourceType.NULL, 1, 1, 1, 1))
        {
            storages = new Dictionary<ResourceType, Storage>();
            storageTypes = new List<ResourceType>();
            costBoost = 1;

            main = false;

            // The id is appended to the default name, e.g. an id of 5 gives Warehouse5.
            this.name = "Warehouse" + this.id;
            this.type = BuildingType.Warehouse;
        }
        /// <summary>
        /// Applies a card's boost only to the slots present now; slots added while the card stays
        /// active get the same boost in AddSlot. A cardData.amount of -1 marks every slot
        /// unlimited, and any other amount scales limits by card.percent. A DecreaseCost card only
        /// stores its percent, which reaches storages on the next UpdateValues or AddSlot. Marking
        /// static data changed makes the next Serialize put the card id into the save string.
        /// </summary>
        public override void ActivateCard(Card card)
        {
            this.card = card;

            hasCard = true;
            if (card.cardData.boostType == CardBoostType.Storage)
            {
                if (card.cardData.amount == -1)//-1 means UNLIMITED STORAGE
                {
                    for (int i = storageTypes.Count - 1;i >= 0;i--)
                    {
                        storages[storageTypes[i]].unlimited = true;
                    }
                }
                else
                {
                    for (int i = storageTypes.Count - 1;i >= 0; i--)
                    {
                        storages[storageTypes[i]].SetLimitBoost(card.percent);
                    }
                }
            }
            else if(card.cardData.boostType == CardBoostType.DecreaseCost)
            {
                costBoost = card.percent;
            }
            DataChanged(SerializeType.Static);
        }
        /// <summary>
        /// Undoes ActivateCard through the same branches: unlimited flags go back to false, limit
        /// boosts to 1 and the cost factor to 1. The branch is chosen from the argument, not from
        /// the stored card.
        /// </summary>
        public override void DeactivateCard(Card card)
        {
            if (card.cardData.boostType == CardBoostType.Storage)
            {
                if (card.cardData.amount == -1)//-1 means UNLIMITED STORAGE
                {
                    for (int i = storageTypes.Count - 1; i >= 0; i--)
                    {
                        storages[storageTypes[i]].unlimited = false;
                    }
                }
                else
                {
                    for (int i = storageTypes.Count - 1; i >= 0; i--)
                    {
                        storages[storageTypes[i]].SetLimitBoost(1);
                    }
                }
            }
            else if (card.cardData.boostType == CardBoostType.DecreaseCost)
            {
                costBoost = 1;
            }
            this.card = null;
            hasCard = false;
            DataChanged(SerializeType.Static);
        }
        /// <summary>
        /// Lets a caller refresh one slot with this warehouse's current cost factor.
        /// </summary>
        public void UpdateStorageValues(Storage storage)
        {
            storage.UpdateValues(costBoost);
        }

        /// <summary>
        /// sell all the stored amount in the warehouse
        /// </summary>
        public void SellStorage(Storage storage)
        {
            // The amount is read before removal so the cash matches what was held. Cash is stored
            // × resource base value × area boost, e.g. 200 units with base value 1.5 in an area
            // with boost 2 earn 600.
            long stored = storage.stored;
            storage.RemoveAmount(stored);
            var resource = tile.area.map.mapValues.techValues.resources[storage.type];
            double cashEarned = stored * resource.baseValue * tile.area.boost;
            GameControl.game.map.AddCash(cashEarned, true);
            GameControl.game.soundControl.Play(Sounds.WarehouseSellAll);
        }

        /// <summary>
        /// Add a Slot for certain resource (it will just add zero amount).
        /// </summary>
        public void AddSlot(ResourceType type)
        {
            // A type that already has a slot is ignored, so repeated calls add no duplicate
            // entries and register no transfers twice.
            if (!storages.ContainsKey(type))
            {
                storages.Add(type, new Storage(type));
                storageTypes.Add(type);
                // A new slot gets the active card's storage boost here, because ActivateCard only
                // touched the slots that existed then.
                if (hasCard && card.cardData.boostType == CardBoostType.Storage)
                {
                    if (card.cardData.amount == -1)//-1 means UNLIMITED STORAGE
                    {
                        storages[type].unlimited = true;
                    }
                    else
                    {
                        storages[type].SetLimitBoost(card.percent);
                    }
                }
                storages[type].UpdateValues(costBoost);
                // Registers the new type with the map's transfer system, then refreshes this
                // warehouse's neighbour links.
                GameControl.game.map.transfer.UpdateTypeTransfers(this, type);
                GameControl.game.map.transfer.AddNeighboors(this);
            }
        }
        /// <summary>
        /// Remove a slot from certain resource, there must exist a appropriate slot.
        /// </summary>
        public void RemoveSlot(ResourceType type)
        {
            // A type with no slot is ignored; its transfer entries are dropped only when a slot
            // was actually removed.
            if (storages.ContainsKey(type))
            {
                storages.Remove(type);
                storageTypes.Remove(type);
                GameControl.game.map.transfer.RemoveTypeTransfers(this, type);
            }
        }

        /// <summary>
        /// Returns null when the type has no slot.
        /// </summary>
        public Storage GetStorage(ResourceType type)
        {
            storages.TryGetValue(type, out Storage storage);
            return storage;
        }
        /// <summary>
        /// An amount for a type with no slot is dropped without notice; how limits apply is up to
        /// Storage.
        /// </summary>
        public void AddAmount(ResourceType type, long amount)
        {
            storages.TryGetValue(type, out Storage storage);
            if (storage != null)
            {
                storage.StoreAmount(amount);
            }
        }
        public void RemoveAmount(ResourceType type, long amount)
        {
            storages.TryGetValue(type, out Storage storage);
            if (storage != null)
            {
                storage.RemoveAmount(amount);
            }
        }
        /// <summary>
        /// Clamps each slot's stock down to its limit, e.g. stored 1200 with limit 1000 becomes
        /// 1000, and stock below the limit is left alone. It sets stored directly instead of
        /// calling RemoveAmount.
        /// </summary>
        public void CleanUpStorages()
        {
            for (int i = 0, iL = storages.Count; i < iL; i++)
            {
                Storage storage = storages[storageTypes[i]];
                if (storage.stored > storage.limit)
                {
                    storage.stored = storage.limit;
                }
            }
        }

        /// <summary>
        /// Same path as AddAmount, reached through the building base type.
        /// </summary>
        public override void AddResource(ResourceType type, long amount)
        {
            storages.TryGetValue(type, out Storage storage);
            if (storage != null)
            {
                storage.StoreAmount(amount);
            }
        }
        /// <summary>
        /// Reports free room as limit minus stored, e.g. limit 1000 with 750 stored asks for 250; a
        /// type with no slot asks for 0. The unlimited flag is not read here.
        /// </summary>
        public override long CraftingRequiredAmount(ResourceType type)
        {
            storages.TryGetValue(type, out var storage);
            if (storage != null)
            {
                return storage.limit - storage.stored;
            }
            return 0;
        }
        public override ResourceType GetProductionType()
        {
            return ResourceType.NULL;
        }
        /// <summary>
        /// NULL is rejected before the lookup, so it never counts as a requirement.
        /// </summary>
        public override bool HasCraftingRequirement(ResourceType type)
        {
            if (type == ResourceType.NULL)
            {
                return false;
            }
            return storages.ContainsKey(type);
        }
        public override void IncreaseLevel(int buyAmount)
        {

        }

        public override void SetWarning(WarningType type)
        {

        }
        /// <summary>
        /// Only refreshes whether the tile is on screen; the warehouse produces nothing per tick.
        /// </summary>
        public override void TickUpdate()
        {
            inScreen = GameControl.game.InScreen(this.tile.coords);
        }
        //------------------SERIALIZATION---------------
        public override List<ResourceType> GetRequestTypes()
        {
            // Returns the live list, so callers see slots added or removed later.
            return storageTypes;
        }
        public override bool HasProductionType(ResourceType type)
        {
            return HasCraftingRequirement(type);
        }
        /// <summary>
        /// Pushes the current cost factor into every slot.
        /// </summary>
        public override void UpdateValues()
        {
            for (int i = storageTypes.Count - 1; i >= 0; i--)
            {
                storages[storageTypes[i]].UpdateValues(costBoost);
            }
        }
        public override void Serialize(SerializeType stype, out object data)
        {
            data = null;
            switch (stype)
            {
                case SerializeType.Static:
                    // The string is cached and rebuilt only after DataChanged or Deserialize set
                    // changedData. Its fields are id|tile id|name|main|card id, with 0 meaning no
                    // card.
                    if (changedData)
                    {
                        stringData = string.Empty + id + '|' + tile.id + '|' + name + '|' + main;
                        stringData += '|' + (hasCard ? card.cardData.cardID : "0");
                        changedData = false;
                    }
                    data = stringData;
                    break;
                case SerializeType.Storage:
                    // The same dictionary instance is filled and returned on every call: the id,
                    // plus one serialized entry per slot under whs, in reverse slot order.
                    dictionaryStorage["id"] = id;
                    List<object> objs = new List<object>();
                    object subdata;
                    for (int i = storageTypes.Count - 1; i >= 0; i--)
                    {
                        storages[storageTypes[i]].Serialize(stype, out subdata);
                        objs.Add(subdata);
                    }
                    dictionaryStorage["whs"] = objs;
                    data = dictionaryStorage;
                    break;
            }
        }
        Dictionary<string, object> dictionaryStorage = new Dictionary<string, object>();
        string loadedcardID;
        string stringData;
        public override void Deserialize(object rawdata, SerializeType stype)
        {
            switch (stype)
            {
                case SerializeType.Static:
                    // Reads positions 0, 2, 3 and 4 of the split static string; position 1, the
                    // tile id, is not read here.
                    string[] data = rawdata as string[];
                    id = System.Convert.ToInt32(data[0]);
                    name = data[2];
                    main = System.Convert.ToBoolean(data[3]);
                    loadedcardID = data[4];
                    // When a loaded id has reached the shared IDCOUNT, raises it to one past that
                    // id.
                    if (id >= IDCOUNT)
                    {
                        IDCOUNT = id + 1;
                    }
                    break;
                case SerializeType.Storage:
                    var dataObj = rawdata as Dictionary<string, object>;
                    dataObj.TryGetValue("whs", out object storagesObj);
                    LoadSlots(storagesObj as List<object>);

                    // loadedcardID is set by the Static pass, so this branch needs that pass to
                    // have run first. The card is activated after the slots exist so that its
                    // boost reaches them.
                    if (loadedcardID != "0")
                    {
                        GameControl.game.cards.ActivateCard(this, loadedcardID);
                    }
                    break;
            }

            // Makes the next Static Serialize rebuild the cached string.
            changedData = true;
        }
        /// <summary>
        /// Each entry is deserialized into a fresh Storage whose own data supplies its type. An
        /// exception is logged, not rethrown; it ends the loop and skips the neighbour update.
        /// </summary>
        void LoadSlots(List<object> objs)
        {
            if (objs == null)
                return;
            try
            {
                Dictionary<string, object> slot;
                for (int i = objs.Count - 1; i >= 0; i--)
                {
                    //save on Storages
                    slot = objs[i] as Dictionary<string, object>;
                    Storage storage = new Storage(ResourceType.NULL);
                    storage.Deserialize(slot, SerializeType.Storage);
                    storages[storage.type] = storage;
                    storageTypes.Add(storage.type);

                    //save on Transfer
                    GameControl.game.map.transfer.UpdateTypeTransfers(this, storage.type);
                }
                //Add graph conections.
                GameControl.game.map.transfer.AddNeighboors(this);
            }
            catch (System.Exception e)
            {
                GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
            }
        }
    }
}
