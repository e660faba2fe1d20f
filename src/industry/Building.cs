/*
 * Base class for buildings on a tile: holds id, level, mode, warning state, an active card and the
 * ids of incoming and outgoing transfers. Virtual methods for ticking, production, crafting needs
 * and resources return empty results here. Static and dynamic state are each cached as
 * pipe-separated strings rebuilt only when their own dirty flag is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using meldenex.data;
using meldenex.data.location;
using meldenex.assets;
using meldenex.industry;
using meldenex.industry.cards;
using meldenex.industry.transfer;
using meldenex.control;
using meldenex.serialize;
using CodeStage.AntiCheat.ObscuredTypes;

namespace meldenex.industry{
	public class Building : ITickable, ISerializable, ICardReceiver, ITransferBuilding{
		public static int IDCOUNT = 0;

		public int id;
		public Tile tile;
		public string name;

		public BuildingMode mode;

		public WarningType warningType;
		public bool warning;

		public int baseLevel;
		public int level;
		public double updateCost;

		public List<int> outgoing;
		public List<int> incoming;

		/// <summary>
		/// Counters kept equal to the list sizes by the four transfer methods below.
		/// </summary>
		public int outLen;
		public int inLen;

		public BuildingType type{ get; set; }
		public Card card{ get; set; }
		public bool hasCard{ get; set; }

		#region Cards
		public virtual void ActivateCard(Card card){
			this.card = card;
			hasCard = true;
			// Activating also flags the area's building data as changed; deactivating does not.
			tile.area.buildingsStaticChanged = true;
			DataChanged (SerializeType.Static);
		}

		public virtual void DeactivateCard(Card card){
			this.card = null;
			hasCard = false;
			DataChanged (SerializeType.Static);
		}
		#endregion

		public Building(Tile tile){
			id = IDCOUNT++;
			this.tile = tile;


			baseLevel = 1;
			level = 1;

			hasCard = false;

			warning = false;
			warningType = WarningType.None;

			mode = BuildingMode.Store;
		
			outgoing = new List<int>();
			outLen = 0;
			incoming = new List<int>();
			inLen = 0;
		}

		/// <summary>
		/// The callback fires only when the type changes; warning is true for every type except
		/// None.
		/// </summary>
		public virtual void SetWarning(WarningType type){
			if (warningType != type) {
				warning = type != WarningType.None;
				warningType = type;
				if (tile.tileUpdated != null) {
					tile.tileUpdated ();
				}
			}
		}

		public virtual void TickUpdate(){
		}
		public virtual void UpdateValues(){

		}
		public virtual bool HasProductionType(ResourceType type){
			return false;
		}
		public virtual ResourceType GetProductionType(){
			return ResourceType.NULL;
		}

		public virtual List<ResourceType> GetRequestTypes(){
			return null;
		}

		public virtual bool HasCraftingRequirement(ResourceType type){
			return false;
		}

		public virtual long CraftingRequiredAmount(ResourceType type){
			return 0;
		}

		public virtual void AddResource(ResourceType type, long amount){

		}

		//Transfers.
		public virtual void AddOutgoingTransfer(int transferID){
			// A duplicate transfer id is ignored, so the list and its counter stay in step.
			if (!outgoing.Contains (transferID)) {
				outgoing.Add (transferID);
				outLen++;
			}
		}

		public virtual void AddIncomingTransfer(int transferID){
			if (!incoming.Contains (transferID)) {
				incoming.Add (transferID);
				inLen++;
			}
		}

		public virtual void RemoveOutgoingTransfer(int transferID){
			if (outgoing.Contains (transferID)) {
				outgoing.Remove (transferID);
				outLen--;
			}
		}

		public virtual void RemoveIncomingTransfer(int transferID){
			if (incoming.Contains (transferID)) {
				incoming.Remove (transferID);
				inLen--;
			}
		}

		/// <summary>
		/// Buying moves baseLevel and resets level to it, dropping any difference between the two,
		/// then recomputes values.
		/// </summary>
		public virtual void IncreaseLevel(int buyAmount){
			baseLevel += buyAmount;
			level = baseLevel;

			DataChanged (SerializeType.Dynamic);

			UpdateValues ();
		}

		protected bool changedData;
		protected bool changedDataDyn;
		string stringData;
		string stringDynamicData;
		public virtual void DataChanged(SerializeType type){
			if (type == SerializeType.Static) {
				changedData = true;
			} else {
				changedDataDyn = true;
			}
		}
		public virtual void Serialize (SerializeType stype, out object data){
			data = null;
			if (stype == SerializeType.Static) {
				if (changedData) {
					// Static field order is id, tile id, name, mode and the card id, or "0" when
					// no card is active.
					stringData = string.Empty + id + '|' + tile.id + '|' + name + '|' + (int)mode;
					//serialize card
					stringData = stringData + '|' + (hasCard?card.cardData.cardID:"0");

					changedData = false;
				}
				data = stringData;
			} else if (stype == SerializeType.Dynamic) {
				if (changedDataDyn) {
					// The dynamic string holds level only when it differs from baseLevel: id|5 or
					// id|5|7.
					if (baseLevel != level) {
						stringDynamicData = string.Empty + id + '|' + baseLevel + '|' + level;
					} else {
						stringDynamicData = string.Empty+ id + '|' + baseLevel;
					}

					changedDataDyn = false;
				}
				data = stringDynamicData;
			}
		}
		public virtual void Deserialize (object data, SerializeType type){

			if (type == SerializeType.Static) {
				// Takes an already split string array, not a raw string. The tile id in parts[1]
				// is not read here.
				string[] parts = data as string[];
				id = Convert.ToInt32 (parts [0]);
				name = parts [2];
				mode = (BuildingMode)Convert.ToInt32 (parts [3]);

				//De serialize card.
				string cardID = parts [4];
				if (cardID != "0") {
					GameControl.game.cards.ActivateCard (this, cardID);
				}
				//Off buildings are nothing yet but get warning off.
				if (mode == BuildingMode.Off) {
					SetWarning (WarningType.Off);
				}

				// Keeps the shared counter past loaded ids: id 12 with the counter at 5 sets it to
				// 13.
				if (id >= IDCOUNT) {
					IDCOUNT = id + 1;
				}
			} else if (type == SerializeType.Dynamic) {
				string[] parts = data as string[];
				if (parts.Length == 2) {
					// Both levels are raised to at least 1, so a stored 0 loads as 1.
					baseLevel =  Mathf.Max(1,Convert.ToInt32 (parts [1]));
					level = baseLevel;
				}else {
					baseLevel =  Mathf.Max(1,Convert.ToInt32 (parts [1]));				
					level = Mathf.Max(1,Convert.ToInt32 (parts[2]));
				}
			}

			// Values are recomputed after either kind of load, and both cached strings will be
			// rebuilt on the next Serialize.
			UpdateValues ();
			changedData = true;
			changedDataDyn = true;
		}
	}
}
