/*
 * Keeps the registry of material transfers on a hex map and moves goods between buildings. A
 * transfer is either direct, between two adjacent buildings, or tied to a train that serves tracks
 * next to a building. When buildings, tracks or resource types are added or removed, the
 * neighbouring tiles in six directions are scanned to create or drop transfers and to tell the
 * tracks about the building. Each tick walks the direct transfers, alternating the direction of
 * the walk, and moves stock from extractor sources into their targets. Serialization stores only
 * which transfers are disabled, and restoring that list needs the transfers to have been recreated
 * first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using meldenex.control;
using meldenex.data;
using meldenex.data.location;
using meldenex.serialize;
using meldenex.industry.buildings;
using meldenex.industry.transport;

namespace meldenex.industry.transfer
{
    /// <summary>
    /// Implements the tick and serialization interfaces, so the game loop drives
    /// SendDirectTransfers and the save system reads the disabled-transfer list.
    /// </summary>
    public class TransferControl : ITickable, ISerializable
    {
        /// <summary>
        /// Every live transfer, direct or train, keyed by its id. Both the add and the remove paths
        /// check this map before touching building lists.
        /// </summary>
        public Dictionary<int, MaterialTransfer> transfers;
        /// <summary>
        /// Same transfers as the dictionary, in insertion order. Serialize walks this list.
        /// </summary>
        public List<MaterialTransfer> allTransfers;
        /// <summary>
        /// Direct transfers only. The tick loop indexes this list up to directs rather than up to
        /// Count.
        /// </summary>
        public List<MaterialTransfer> directTransfer;
        /// <summary>
        /// Count kept beside directTransfer by the add and remove methods. SendDirectTransfers
        /// resyncs it to the list's Count after an exception.
        /// </summary>
        public int directs;
        /// <summary>
        /// Set when a transfer is enabled or disabled. Nothing in this class reads it.
        /// </summary>
        public bool transfersChanged;
        /// <summary>
        /// Cached pipe-separated ids of disabled transfers. It is rebuilt only when changedData is
        /// set and is reused otherwise.
        /// </summary>
        StringBuilder disabled = new StringBuilder(string.Empty);
        /// <summary>
        /// Flips every tick so the direct transfers are walked forwards and backwards in turn.
        /// </summary>
        bool reverseDirect;
        Map map;
        /// <summary>
        /// Dirty flag for the static save data, set through DataChanged.
        /// </summary>
        bool changedData;

        /// <summary>
        /// The map is used only to find the six neighbouring tiles of a building or track.
        /// </summary>
        public TransferControl(Map map)
        {
            this.map = map;            
            transfers = new Dictionary<int, MaterialTransfer>();
            allTransfers = new List<MaterialTransfer>();
            directTransfer = new List<MaterialTransfer>();
            directs = 0;
        }

        /// <summary>
        /// Each tick only moves goods along direct transfers. Train transfers are not handled here.
        /// </summary>
        public void TickUpdate()
        {
            SendDirectTransfers();            
        }

        /// <summary>
        /// Registers the building with its neighbours before creating transfers for its product. A
        /// warehouse also gets transfers for each type it requests.
        /// </summary>
        public void AddBuilding(Building building)
        {
            // Neighbouring tracks learn of the building first, so that the train stop search in
            // UpdateTypeTransfers can find it.
            AddNeighboors(building);
            UpdateTypeTransfers(building, building.GetProductionType());
            if (building is Warehouse)
            {
                // Request types are walked backwards. A null list is skipped.
                List<ResourceType> requests =  building.GetRequestTypes();
                if (requests != null)
                    for (int i = requests.Count - 1; i >= 0; i--)
                        UpdateTypeTransfers(building, requests[i]);
            }
        }

        /// <summary>
        /// Neighbouring tracks forget the building, and then each transfer touching it in either
        /// direction is dropped.
        /// </summary>
        public void RemoveBuilding(Building building)
        {
            RemoveNeighboors(building);
            RemoveAllTransfers(building);
        }

        /// <summary>
        /// The counts are read once at the start and index 0 is taken each time. Each removal calls
        /// RemoveOutgoingTransfer or RemoveIncomingTransfer on the building, which shifts the next
        /// id to the front.
        /// </summary>
        public void RemoveAllTransfers(Building building, bool outgoing = true, bool incoming = true)
        {
            if (outgoing)
                for (int i = building.outLen - 1; i >= 0; i--)
                    RemoveTransfer(building.outgoing[0]);

            if (incoming)
                for (int i = building.inLen - 1; i >= 0; i--)                
                    RemoveTransfer(building.incoming[0]);                
        }       

        /// <summary>
        /// For one resource type, looks around the building. Trains on adjacent tracks are asked to
        /// add stops, and direct transfers are made with adjacent non-track buildings in whichever
        /// direction the production and crafting requirements allow.
        /// </summary>
        public void UpdateTypeTransfers(Building building, ResourceType type)
        {
            Tile tile;
            Building nextBuilding;
            List<Train> buildingTrains;
            List<Train> trains = new List<Train>();
            try
            {
                // Directions are the six hex sides, cast from 0 to 5.
                for (int i = 0; i < 6; i++)
                {
                    tile = map.Neighboor(building.tile, (Direction)i);

                    if (tile != null && tile.hasBuilding)
                    {
                        nextBuilding = tile.building;

                        if (nextBuilding is TrainTracks)
                        {
                            buildingTrains = (nextBuilding as TrainTracks).trackTrains;

                            // A train that runs over several tracks next to this building is
                            // handled once. The trains list collects the trains already visited
                            // across all six directions.
                            for (int j = buildingTrains.Count - 1; j >= 0; j--)
                            {
                                if (!trains.Contains(buildingTrains[j]))
                                {
                                    // A failure for one train is logged and the remaining trains
                                    // are still processed.
                                    try
                                    {
                                        TrainRouteControl.FindTypeBuildingStops(buildingTrains[j], type, building, nextBuilding as TrainTracks);
                                    }
                                    catch(Exception e)
                                    {
                                        GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
                                    }

                                    trains.Add(buildingTrains[j]);
                                }
                            }
                        }
                        else
                        {
                            // Both directions are checked separately, so two buildings that each
                            // produce what the other needs get two transfers.
                            if (building.HasProductionType(type) && nextBuilding.HasCraftingRequirement(type))
                                AddDirectTransfer(type, building, nextBuilding);

                            if (nextBuilding.HasProductionType(type) && building.HasCraftingRequirement(type))
                                AddDirectTransfer(type, nextBuilding, building);
                        }
                    }
                }
            }
            catch(Exception e)
            {
                GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
            }

            // Empties the local train list, which lives only for this call.
            trains.Clear();            
        }
        

        /// <summary>
        /// Drops the building's transfers, incoming and outgoing, whose type matches. A NULL type
        /// does nothing.
        /// </summary>
        public void RemoveTypeTransfers(Building building, ResourceType type)
        {
            if (type == ResourceType.NULL)
                return;

            MaterialTransfer transfer;

            // The loops run backwards because RemoveTransfer takes ids out of the building's
            // outgoing and incoming lists while they are being walked.
            for (int i = building.outLen - 1; i >= 0; i--)
            {
                if (transfers.TryGetValue(building.outgoing[i], out transfer) && transfer.type == type)
                    RemoveTransfer(transfer);
               
            }

            for (int i = building.inLen - 1; i >= 0; i--)
            {
                if (transfers.TryGetValue(building.incoming[i], out transfer) && transfer.type == type)
                    RemoveTransfer(transfer);
            }
        }

        /// <summary>
        /// Ids that are not registered are ignored.
        /// </summary>
        public void RemoveTransfer(int transferID)
        {
            MaterialTransfer transfer;

            if(transfers.TryGetValue(transferID, out transfer))
                RemoveTransfer(transfer);

        }

        /// <summary>
        /// Sends the transfer to the direct or train removal path according to its direct flag.
        /// </summary>
        public void RemoveTransfer(MaterialTransfer transfer)
        {
            if (transfer.direct)
                RemoveDirectTransfer(transfer);
            else
                RemoveTrainTransfer(transfer);
        }

        /// <summary>
        /// Only neighbouring tracks are told that the building no longer offers this type. Direct
        /// transfers are left unchanged here.
        /// </summary>
        public void RemoveResourceType(Building building, ResourceType type)
        {
            Tile tile;
            Building nextBuilding;

            for (int i = 0; i < 6; i++)
            {
                tile = map.Neighboor(building.tile, (Direction)i);

                if (tile != null && tile.hasBuilding)
                {
                    nextBuilding = tile.building;

                    if (nextBuilding is TrainTracks)
                    {
                        (nextBuilding as TrainTracks).RemoveResourceNeighboor(building, type);
                    }
                }
            }
        }        

        /// <summary>
        /// Tracks get the building as a neighbour. Any other adjacent building is checked for
        /// direct transfers both ways.
        /// </summary>
        public void AddNeighboors(Building building)
        {
            Tile tile;
            Building nextBuilding;
            for (int i = 0; i < 6; i++)
            {
                tile = map.Neighboor(building.tile, (Direction)i);

                if (tile != null && tile.hasBuilding)
                {
                    nextBuilding = tile.building;

                    if (nextBuilding is TrainTracks)
                    {
                        (nextBuilding as TrainTracks).AddNeighboor(building);
                    }
                    else
                    {
                        AddNeighboorBuilding(building, tile.building);
                    }
                }
            }
        }
        /// <summary>
        /// Creates direct transfers between two adjacent buildings in both directions. Each
        /// building's product goes to the other if the other needs it. A warehouse also offers each
        /// of its request types as a source to the other building.
        /// </summary>
        public void AddNeighboorBuilding(Building building, Building neighboorBuilding)
        {
            List<ResourceType> resources;
            // GetProductionType may return NULL. AddDirectTransfer ignores that type, so no
            // separate check is made here.
            ResourceType type = building.GetProductionType();
            if (neighboorBuilding.HasCraftingRequirement(type))
                AddDirectTransfer(type, building, neighboorBuilding);

            // The variable is reused for the reverse direction, from the neighbour's product into
            // this building.
            type = neighboorBuilding.GetProductionType();
           
            if (building.HasCraftingRequirement(type))
                AddDirectTransfer(type, neighboorBuilding, building);

            // The warehouse's requested types are offered outward, so a warehouse can feed an
            // adjacent building that crafts with them.
            if (building is Warehouse)
            {
                resources = building.GetRequestTypes();

                if (resources != null)
                    for (int i = resources.Count - 1; i >= 0; i--)
                    {
                        type = resources[i];
                        if (type == ResourceType.NULL)
                            continue;

                        if (neighboorBuilding.HasCraftingRequirement(type))
                            AddDirectTransfer(type, building, neighboorBuilding);
                    }   
            }
            // The mirror case: the neighbouring warehouse supplies this building.
            if (neighboorBuilding is Warehouse)
            {
                resources = neighboorBuilding.GetRequestTypes();

                if (resources != null)
                    for (int i = resources.Count - 1; i >= 0; i--)
                    {
                        type = resources[i];
                        if (type == ResourceType.NULL)
                            continue;

                        if (building.HasCraftingRequirement(type))
                            AddDirectTransfer(type, neighboorBuilding, building);
                    }   
            }
        }

        public void RemoveNeighboors(Building building)
        {
            Tile tile;
            Building nextBuilding;
            for (int i = 0; i < 6; i++)
            {
                tile = map.Neighboor(building.tile, (Direction)i);

                if (tile != null && tile.hasBuilding)
                {
                    nextBuilding = tile.building;

                    if (nextBuilding is TrainTracks)
                    {
                        (nextBuilding as TrainTracks).RemoveNeighboor(building);
                    }
                }
            }
        }

        /// <summary>
        /// Adds one direct transfer unless an equal one is already registered. The registration is
        /// in the dictionary, both directTransfer and allTransfers, directs, and the source's
        /// outgoing and target's incoming lists.
        /// </summary>
        public void AddDirectTransfer(ResourceType type, Building source, Building target)
        {
            if (type == ResourceType.NULL)
                return;

            MaterialTransfer transfer;

            // The hash covers the type, both buildings and the direct flag, with no train. A
            // second call with the same three values finds the existing entry and does nothing.
            int hash = MaterialTransfer.CalculateHash(type, source, target, true, null);

            // The hash is looked up among the stored ids, so it stands for the id of an existing
            // equal transfer.
            if (!transfers.ContainsKey(hash))
            {
                transfer = MaterialTransfer.Get(type, source, target);
                source.AddOutgoingTransfer(transfer.id);
                target.AddIncomingTransfer(transfer.id);
                directTransfer.Add(transfer);
                directs++;
                transfers[transfer.id] = transfer;
                allTransfers.Add(transfer);
            }
        }

        /// <summary>
        /// Undoes every step of AddDirectTransfer. It does nothing if the id is not registered, so
        /// removing a transfer twice has no further effect.
        /// </summary>
        public void RemoveDirectTransfer(MaterialTransfer transfer)
        {
            if (transfers.ContainsKey(transfer.id))
            {
                transfer.source.RemoveOutgoingTransfer(transfer.id);
                transfer.target.RemoveIncomingTransfer(transfer.id);
                directTransfer.Remove(transfer);
                directs--;
                transfers.Remove(transfer.id);
                allTransfers.Remove(transfer);
                // The transfer object is handed back through Store once it has been unlinked
                // everywhere.
                MaterialTransfer.Store(transfer);
            }
        }
     
        /// <summary>
        /// Walks the first directs entries, forwards on one tick and backwards on the next. When
        /// several transfers share a source storage, the one that reads the stock first changes
        /// from tick to tick.
        /// </summary>
        public void SendDirectTransfers()
        {
            try {
                // With reverseDirect true the walk is forwards, and the flag is then cleared for
                // the next tick.
                if (reverseDirect)
                {
                    for (int i = 0; i < directs; i++)
                    {
                        SendDirectTransfer(directTransfer[i]);
                    }
                    reverseDirect = false;
                }
                else
                {
                    for (int i = directs - 1; i >= 0; i--)
                    {
                        SendDirectTransfer(directTransfer[i]);
                    }
                    reverseDirect = true;
                }
            } catch (Exception e)
            {
                // If the walk throws, for example because the count and the list have drifted
                // apart, directs is reset from the list so that the next tick walks valid indexes.
                directs = directTransfer.Count;
                GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Works out how much one direct transfer should move this tick, by target building type,
        /// and returns 0 when nothing should move. The source stock is read through GetStored.
        /// </summary>
        public long DirectTransferAmount(MaterialTransfer transfer)
        {
            long amount = 0L;

            ExtractorBuilding extractor = transfer.source as ExtractorBuilding;

            // Mathf.Min works on floats, and each result is cast back to long.
            switch (transfer.target.type)
            {
                // A metropolis takes no more than its first ingredient quantity. For example, 80
                // stored and 25 wanted gives 25.
                case BuildingType.Metropolis:
                    amount = (long)Mathf.Min(GetStored(transfer), (transfer.target as Metropolis).factoryResource.ingredient1.quantity);
                    break;
                case BuildingType.Fabricator:
                    // A metropolis source is reached through the extractor reference and supplies
                    // engineers, capped by the fabricator's engineer requirement.
                    if (extractor.type == BuildingType.Metropolis)
                    {
                        amount = (long)Mathf.Min((extractor as Metropolis).engineers, (transfer.target as Fabricator).CraftingRequiredAmount(ResourceType.Engineer));
                    }
                    else
                    {
                        amount = (long)Mathf.Min(GetStored(transfer), (transfer.target as Fabricator).CraftingRequiredAmount(transfer.type));
                    }
                    break;
                case BuildingType.LaunchPad:
                    amount = GetStored(transfer);
                    break;
                // Moves into a warehouse only from non-warehouse sources, or from a non-main
                // warehouse into the main one. The other warehouse pairs leave the amount at 0.
                case BuildingType.Warehouse:
                    if (transfer.source is Warehouse)
                    {
                        if ((transfer.source as Warehouse).main)
                            break;
                        if (!(transfer.target as Warehouse).main)
                            break;
                    }

                    // Up to 1.5 times the requirement is sent and then clipped to the free space.
                    // For example, 100 stored and 20 required gives 30. A storage with limit 50
                    // holding 40 cuts that to 10.
                    if ((transfer.target as Warehouse).HasCraftingRequirement(transfer.type))
                    {
                        Storage storage = (transfer.target as Warehouse).GetStorage(transfer.type);

                        if (storage == null || storage.isFull)
                            break;

                        amount = (long)Mathf.Min(GetStored(transfer),
                            transfer.target.CraftingRequiredAmount(transfer.type) * 1.5f);

                        if (storage.stored + amount > storage.limit)
                            amount = (int)(storage.limit - storage.stored);
                    }
                    break;
                // Any other target type is treated as a factory and read through its
                // factoryStorages for the type, with the same 1.5 times requirement and the same
                // free-space clipping.
                default: //Factory
                    Storage factoryStorage = (transfer.target as FactoryBuilding).factoryStorages[transfer.type];

                    if (factoryStorage == null || factoryStorage.isFull)
                        break;

                    amount = (long)Mathf.Min(GetStored(transfer),
                        transfer.target.CraftingRequiredAmount(transfer.type) * 1.5f);

                    if (factoryStorage.stored + amount > factoryStorage.limit)
                        amount = (int)(factoryStorage.limit - factoryStorage.stored);
                    break;                
            }
            return amount;
        }
        
        /// <summary>
        /// Computes a train stop's load amount for a transfer and sets the stop's warning when the
        /// target is full or nearly full or the source is empty. The warning is only set here,
        /// never cleared. The multiplier scales the crafting requirement for factory and
        /// extractor-to-warehouse loads.
        /// </summary>
        public long CalculateTransferAmount(TrainCargo stop, MaterialTransfer transfer, float multiplier = 1f)
        {
            switch (transfer.target.type)
            {
                case BuildingType.LaunchPad:
                    return GetStored(transfer);
                case BuildingType.Metropolis:
                    return (long)Mathf.Min(GetStored(transfer), (transfer.target as Metropolis).factoryResource.ingredient1.quantity);
                case BuildingType.Fabricator:
                    if (transfer.source is Metropolis)
                    {
                        return (long)Mathf.Min((transfer.source as Metropolis).engineers, (transfer.target as Fabricator).CraftingRequiredAmount(transfer.type));
                    }

                    return (long)Mathf.Min(GetStored(transfer), (transfer.target as Fabricator).CraftingRequiredAmount(transfer.type));
                // A factory that is switched off gets nothing and sets no warning.
                case BuildingType.Factory:
                    if (transfer.target.mode == BuildingMode.Off)
                        return 0;

                    long amount = 0;

                    Storage factoryStorage = (transfer.target as FactoryBuilding).factoryStorages[transfer.type];
                    if (factoryStorage == null || factoryStorage.isFull)
                    {
                        stop.warning = TrainWarningType.TargetFull;
                        return amount;
                    }

                    long stored = GetStored(transfer);

                    if (stored > 0)
                    {
                        // For example, 10 stored, 8 required and a multiplier of 2 gives min(10,
                        // 16), which is 10, before the capacity clip.
                        amount = (long)Mathf.Min(stored, transfer.target.CraftingRequiredAmount(transfer.type) * multiplier);

                        if(factoryStorage.stored + amount > factoryStorage.limit)
                        {
                            stop.warning = TrainWarningType.TargetAlmostFull;
                            amount = factoryStorage.limit - factoryStorage.stored;
                        }
                    }
                    else
                    {
                        stop.warning = TrainWarningType.NoMaterialsAvailable;
                    }

                    return amount;
                    
                // The same warehouse rule as for direct transfers applies: between two warehouses,
                // only a non-main one feeds the main one.
                case BuildingType.Warehouse:
                    if (transfer.source is Warehouse)
                    {
                        if ((transfer.source as Warehouse).main)
                            return 0;
                        if (!(transfer.target as Warehouse).main)
                            return 0;
                    }

                    // Between two warehouses the amount is capped by the plain requirement,
                    // without the multiplier, and by the target's free space.
                    if(transfer.source.type == BuildingType.Warehouse)
                    {
                        long sourceAmount = 0;

                        Storage targetStorage = (transfer.target as Warehouse).GetStorage(transfer.type);
                        Storage sourceStorage = (transfer.source as Warehouse).GetStorage(transfer.type);

                        if (targetStorage == null || targetStorage.isFull)
                        {
                            stop.warning = TrainWarningType.TargetFull;
                            return sourceAmount;
                        }

                        if (sourceStorage != null && sourceStorage.stored > 0)
                        {
                            sourceAmount = (long)Mathf.Min(sourceStorage.stored, (transfer.target as Warehouse).CraftingRequiredAmount(transfer.type));

                            if (targetStorage.stored + sourceAmount > targetStorage.limit)
                            {
                                stop.warning = TrainWarningType.TargetAlmostFull;
                                sourceAmount = targetStorage.limit - targetStorage.stored;
                            }
                        }
                        else
                        {
                            stop.warning = TrainWarningType.NoMaterialsAvailable;
                        }

                        return sourceAmount;
                    }
                    else if (transfer.source is ExtractorBuilding)
                    {
                        // An extractor feeds a warehouse only for types the warehouse lists as a
                        // crafting requirement. Otherwise control falls through to the break and 0
                        // is returned.
                        ExtractorBuilding extractor = transfer.source as ExtractorBuilding;

                        if (transfer.target.HasCraftingRequirement(transfer.type))
                        {
                            long extractorAmount = 0;

                            Storage targetStorage = (transfer.target as Warehouse).GetStorage(transfer.type);

                            if (targetStorage == null || targetStorage.isFull)
                            {
                                stop.warning = TrainWarningType.TargetFull;
                                return extractorAmount;
                            }

                            if (extractor.storage.stored > 0)
                            {
                                extractorAmount = (long)Mathf.Min(extractor.storage.stored, transfer.target.CraftingRequiredAmount(transfer.type) * multiplier);

                                if(targetStorage.stored + extractorAmount > targetStorage.limit)
                                {
                                    stop.warning = TrainWarningType.TargetAlmostFull;
                                    extractorAmount = targetStorage.limit - targetStorage.stored;
                                }
                            } 
                            else
                            {
                                stop.warning = TrainWarningType.NoMaterialsAvailable;
                            }

                            return extractorAmount;
                        }
                    }

                    // Targets not covered above, and warehouse sources that are neither warehouses
                    // nor extractors, end here with 0.
                    break;
            }

            return 0;
        }

        /// <summary>
        /// Turning a transfer on or off marks the static save data dirty, so that the next
        /// Serialize rebuilds the disabled-id list.
        /// </summary>
        public void SetTransferEnabled(MaterialTransfer transfer, bool value)
        {
            transfer.enabled = value;

            transfersChanged = true;

            DataChanged(SerializeType.Static);
        }

        /// <summary>
        /// Moves goods along one direct transfer. Only enabled transfers whose source is an
        /// extractor send anything, and a target that is switched off blocks the move.
        /// </summary>
        public void SendDirectTransfer(MaterialTransfer transfer)
        {
            if (transfer.target.mode == BuildingMode.Off)
                return;

            // Transfers from warehouse sources are created by AddNeighboorBuilding, but this check
            // makes them send nothing here.
            if (transfer.enabled && transfer.source is ExtractorBuilding)
            {
                ExtractorBuilding extractor = transfer.source as ExtractorBuilding;
                
                long amount = DirectTransferAmount(transfer);

                if (amount > 0)
                {
                    // The moving-cargo visual is only requested when the source is on screen. The
                    // stock moves either way.
                    if (extractor.inScreen)
                        GameControl.game.AddDirectMovingCargo(extractor, transfer.target, transfer.type, amount);
                    // The source is debited before the target is credited, by the same amount that
                    // DirectTransferAmount already capped.
                    RemoveStored(transfer, amount);
                    transfer.target.AddResource(transfer.type, amount);
                }
            }
        }

        //Train Tranfers
        public void AddTrainTransfers(Building building, ResourceType type)
        {
            // Same neighbour scan as UpdateTypeTransfers, except that a NULL type is rejected
            // before any work.
            if (type == ResourceType.NULL)
                return;
            
            Tile tile;
            Building nextBuilding;
            List<Train> buildingTrains;
            List<Train> trains = new List<Train>();
            try
            {
                for (int i = 0; i < 6; i++)
                {
                    tile = map.Neighboor(building.tile, (Direction)i);

                    if (tile != null && tile.hasBuilding)
                    {
                        nextBuilding = tile.building;

                        if (nextBuilding is TrainTracks)
                        {
                            buildingTrains = (nextBuilding as TrainTracks).trackTrains;

                            for (int j = buildingTrains.Count - 1; j >= 0; j--)
                            {
                                if (!trains.Contains(buildingTrains[j]))
                                {
                                    try
                                    {
                                        TrainRouteControl.FindTypeBuildingStops(buildingTrains[j], type, building, nextBuilding as TrainTracks);
                                    }
                                    catch(Exception e)
                                    {
                                        GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
                                    }

                                    trains.Add(buildingTrains[j]);
                                }
                            }
                        }
                        else
                        {
                            if (building.HasProductionType(type) && nextBuilding.HasCraftingRequirement(type))
                                AddDirectTransfer(type, building, nextBuilding);

                            if (nextBuilding.HasProductionType(type) && building.HasCraftingRequirement(type))
                                AddDirectTransfer(type, nextBuilding, building);
                        }
                    }
                }
            }
            catch(Exception e)
            {
                GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
            }

            trains.Clear();
        }
        /// <summary>
        /// Registers one train-bound transfer and returns it, or returns null if the type is NULL
        /// or an equal transfer for this train already exists. Train transfers are not put in
        /// directTransfer, so the tick loop never sends them.
        /// </summary>
        public MaterialTransfer AddTrainTransfer(ResourceType type, Building source, Building target, Train train)
        {

            if (type == ResourceType.NULL)
                return null;

            MaterialTransfer transfer;

            int hash = MaterialTransfer.CalculateHash(type, source, target, false, train);

            // The train is part of the hash, so the same pair and type can carry one transfer per
            // train.
            if (!transfers.ContainsKey(hash))
            {

                transfer = MaterialTransfer.Get(type, source, target, train);

                source.AddOutgoingTransfer(transfer.id);
                target.AddIncomingTransfer(transfer.id);
                transfers[transfer.id] = transfer;
                allTransfers.Add(transfer);

                return transfer;
            }

            return null;
        }
        /// <summary>
        /// Ids that are not registered are ignored.
        /// </summary>
        public void RemoveTrainTransfer(int transferID)
        {
            MaterialTransfer trainTransfer;
            if(transfers.TryGetValue(transferID, out trainTransfer))
                RemoveTrainTransfer(trainTransfer);
        }
        /// <summary>
        /// Unlinks a train transfer from both buildings, from the train's stops and from the
        /// registry, then hands it back through Store.
        /// </summary>
        public void RemoveTrainTransfer(MaterialTransfer transfer)
        {
            // A transfer with id -1 is skipped completely.
            if (transfer.id == -1)
                return;

            transfer.source.RemoveOutgoingTransfer(transfer.id);
            transfer.target.RemoveIncomingTransfer(transfer.id);

            // The train's stop for this transfer is removed, so the train no longer loads or
            // unloads for it.
            transfer.train.RemoveStop(transfer.id);

            transfers.Remove(transfer.id);
            allTransfers.Remove(transfer);

            MaterialTransfer.Store(transfer);
        }

        /// <summary>
        /// Every building around new tracks becomes a neighbour of the tracks. No transfers are
        /// created here.
        /// </summary>
        public void AddTrainTracks(TrainTracks tracks)
        {
            Tile tile;
            for (int i = 0; i < 6; i++)
            {
                tile = this.map.Neighboor(tracks.tile, (Direction)i);

                if (tile != null && tile.hasBuilding)
                    tracks.AddNeighboor(tile.building);
                
            }
        }

        /// <summary>
        /// The reverse of AddTrainTracks. It only clears the tracks' neighbour list.
        /// </summary>
        public void RemoveTrainTracks(TrainTracks tracks)
        {
            Tile tile;
            for (int i = 0; i < 6; i++)
            {
                tile = this.map.Neighboor(tracks.tile, (Direction)i);

                if (tile != null && tile.hasBuilding)
                    tracks.RemoveNeighboor(tile.building);
            }
        }

        /// <summary>
        /// Warehouses are debited from the storage for the transfer's type, if they have one, and
        /// extractors from their single storage. Other sources are left untouched.
        /// </summary>
        public static void RemoveStored(MaterialTransfer transfer, long amount)
        {            
            // The warehouse test comes first and uses the type enum, not a type check.
            if (transfer.source.type == BuildingType.Warehouse)
            {
                Storage storage;
                if ((transfer.source as Warehouse).storages.TryGetValue(transfer.type, out storage))
                    storage.RemoveAmount(amount);
            }
            else if (transfer.source is ExtractorBuilding)
                (transfer.source as ExtractorBuilding).storage.RemoveAmount(amount);
        }

        /// <summary>
        /// Reads the source stock in the same way as RemoveStored. A missing warehouse storage, or
        /// a source that is neither a warehouse nor an extractor, reads as 0.
        /// </summary>
        public static long GetStored(MaterialTransfer transfer)
        {
            if (transfer.source.type == BuildingType.Warehouse)
            {               
                Storage storage;
                if ((transfer.source as Warehouse).storages.TryGetValue(transfer.type, out storage))
                    return storage.stored;

                return 0;
            }
            else if (transfer.source is ExtractorBuilding)
            {
                return (transfer.source as ExtractorBuilding).storage.stored;
            }
            return 0;
        }

        /// <summary>
        /// Only static changes raise the flag. Other serialize types are ignored.
        /// </summary>
        public void DataChanged(SerializeType type)
        {
            if (type == SerializeType.Static)
                changedData = true;
        }

        /// <summary>
        /// For static data, returns the disabled transfer ids joined by '|'. If no data has changed
        /// since the last build, the cached text is returned without a rebuild.
        /// </summary>
        public void Serialize(SerializeType type, out object data)
        {
            data = null;

            if (type == SerializeType.Static)
            {
                if (changedData)
                {
                    // The builder is cleared and refilled from allTransfers. For example, disabled
                    // ids 12 and 40 give "12|40".
                    disabled.Length = 0;

                    MaterialTransfer transfer;

                    int j = allTransfers.Count;
                    for (int i = 0; i < j; i++)
                    {
                        transfer = allTransfers[i];

                        // Transfers with id -1 are left out along with enabled ones.
                        if (transfer.id != -1 && !transfer.enabled)
                            disabled.Append(transfer.id.ToString() + '|');                        
                    }

                    // The trailing '|' is trimmed and the dirty flag is cleared only when at least
                    // one id was written.
                    if (disabled.Length > 0)
                    {
                        disabled.Remove(disabled.Length - 1, 1);

                        changedData = false;
                    } else
                    {
                        // With nothing disabled, data stays null and changedData stays set, so the
                        // next call rebuilds again.
                        return;
                    }
                }

                // Reached after a successful rebuild, or when nothing changed and the cached text
                // is returned.
                data = disabled.ToString();

            }
        }


        /// <summary>
        /// Marks the listed transfer ids as disabled. Every other transfer keeps its current flag.
        /// </summary>
        public void Deserialize(object data, SerializeType type)
        {
            try
            {
                // Runs only when transfers already exist and the text is not empty, so it has to
                // come after the buildings and transfers have been rebuilt.
                if (transfers != null && transfers.Count > 0 && !string.IsNullOrEmpty(data as string))
                {
                    int transferId;
                    MaterialTransfer transfer;
                    string[] ids = Convert.ToString(data).Split('|');

                    int j = ids.Length;
                    for (int i = 0; i < j; i++)
                    {
                        // An id that does not parse throws, and the catch logs it and skips the
                        // rest of the list. Parsed ids that are not registered are simply ignored.
                        transferId = Convert.ToInt32(ids[i]);

                        if (transfers.TryGetValue(transferId, out transfer))
                            transfer.enabled = false;
                    }
                }

            } catch(Exception e) { GameControl.game.gameSparks.LogError(e.Message, e.StackTrace); }
        }

    }


    
}
