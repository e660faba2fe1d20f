/*
 * Moves a train tile by tile along a path built from its station route, and loads and unloads
 * pooled cargo at path indexes. CreatePath joins map paths between consecutive stations, or
 * shortens or replaces them for Speed and Teleport cards, and passes the result to SetPath.
 * SetPath re-registers the train on its tracks and has TrainRouteControl rebuild stops. Stops live
 * in loadingCargo and unloadingCargo keyed by path index, and transfers and transferCargo index
 * the same TrainCargo by transfer id. Each TickUpdate advances pathI and runs CheckForLoadCargo
 * there.
 */
using System;

using System.Collections.Generic;

using System.Text;

using UnityEngine;

using meldenex.control;

using meldenex.data;

using meldenex.data.location;

using meldenex.industry;

using meldenex.industry.cards;

using meldenex.industry.transfer;



namespace meldenex.industry.transport

{

	public class Train : ITickable, meldenex.serialize.ISerializable, ICardReceiver

	{

		/// <summary>
		/// Next id handed out by the constructor; Deserialize raises it past any loaded id so new
		/// trains don't reuse one.
		/// </summary>
		public static int IDCOUNT = 0;



		public BuildingType type { get; set; }
	    public Card card { get; set; }
	    public bool hasCard { get; set; }

		public int id;

		public string name;

		public bool stopped;

		public bool hasPath;

		public long weight;

		public long weightLimit;

		public long baseWeightLimit;

		public bool isFull;

		public bool unlimited;

		public int level;

		public double updateCost;



		/// <summary>
		/// Tile at path[pathI] after the last tick; only TickUpdate sets it.
		/// </summary>
		public Tile currenTile;

		public bool autoStops;



		/// <summary>
		/// Ordered stations the path is built from; route[0] is the station the train is registered
		/// at.
		/// </summary>
		public List<TrainStation> route;

		/// <summary>
		/// Tiles visited in order; pathL caches the count and pathI is the current index, so stops
		/// keyed by index only fit the path they were built for.
		/// </summary>
		public List<Tile> path;



		public TrainStation station { get { return _station; } }



		/// <summary>
		/// Cargo to pick up, keyed by the path index of the source building; the same TrainCargo
		/// also sits in unloadingCargo under the target index.
		/// </summary>
		public Dictionary<int, List<TrainCargo>> loadingCargo;

		public Dictionary<int, List<TrainCargo>> unloadingCargo;

		/// <summary>
		/// transferCargo and transfers hold the same transfer ids; AddStop checks transfers before
		/// transferCargo.Add, so the dictionary never gets a duplicate key.
		/// </summary>
		public Dictionary<int, TrainCargo> transferCargo;



		public List<int> transfers;



		public int pathI;

		public int pathL;

		/// <summary>
		/// True when the current tile is on screen; cargo animations are only requested then.
		/// </summary>
		public bool inScreen;



		StringBuilder stringData = new StringBuilder();



		/// <summary>
		/// Read-once flag: the first read after UpdateStops returns true and resets it, so only one
		/// caller sees each update.
		/// </summary>
		public bool stopsUpdated

		{

			get

			{

				if(_stationsUpdated)

				{

					_stationsUpdated = false;

					return true;

				}

				return false;

			}



		}



		bool _stationsUpdated;

		TrainStation _station;

		/// <summary>
		/// Multipliers applied in UpdateValues; 1.0 means no card effect.
		/// </summary>
		float _weightBoost;

		float _costBoost;

		/// <summary>
		/// Dirty flag for Serialize; DataChanged with Static and Deserialize set it.
		/// </summary>
		bool changedData;

		public Train()

		{

			// Starts stopped with no path; UpdateValues runs here so weightLimit and updateCost
			// are set before first use.
			id = IDCOUNT++;



			level = 1;

			stopped = true;

			hasPath = false;

			_stationsUpdated = false;

			unlimited = false;



			_weightBoost = 1.0f;

			_costBoost = 1.0f;



			loadingCargo = new Dictionary<int, List<TrainCargo>>();

			unloadingCargo = new Dictionary<int, List<TrainCargo>>();

			transferCargo = new Dictionary<int, TrainCargo>();



			transfers = new List<int>();



			route = new List<TrainStation>();

			path = new List<Tile>();



			autoStops = true;

			name = "Train" + id;

			type = BuildingType.Train;



			UpdateValues();



			DataChanged(SerializeType.Static);

		}



		public void TickUpdate()

		{

			if(stopped || !hasPath)

				return;

			

			// StartTrip sets pathI to -1, so the first tick lands on path[0]; reaching pathL ends
			// the trip instead of indexing past the end.
			pathI++;

			if(pathI >= pathL)

			{

				StopTrip(false);

			}

			else

			{

				currenTile = path[pathI];
				inScreen = GameControl.game.InScreen(currenTile.coords);



				// Only loading happens per tick here; unloading is done by CheckForUnloadCargo.
				CheckForLoadCargo();


			}

		}



		public virtual void ActivateCard(Card card)
	    {

	        this.card = card;
	        hasCard = true;



			// A Storage card with amount -1 removes the weight limit; other amounts scale it by
			// the card percent. Speed and Teleport change how CreatePath builds tiles, so the path
			// is rebuilt from the current route.
			if(card.cardData.boostType == CardBoostType.Storage)

			{

				if(card.cardData.amount == -1)

				{

					unlimited = true;

				}

				else

				{

					_weightBoost = card.percent;

				}

				UpdateValues();

			}

			else if(card.cardData.boostType == CardBoostType.DecreaseCost)

			{

				_costBoost = card.percent;

				UpdateValues();

			}

			else if(card.cardData.boostType == CardBoostType.Speed || card.cardData.boostType == CardBoostType.Teleport)

			{

				CreatePath(route);

			}



			DataChanged(SerializeType.Static);

	    }



		public virtual void DeactivateCard(Card card)
	    {
	        // The field is cleared before the path is rebuilt so CreatePath sees hasCard false and
	        // builds a normal path; the parameter is still used to undo the matching effect.
	        this.card = null;
	        hasCard = false;

			if(card.cardData.boostType == CardBoostType.Storage)

			{

				if(card.cardData.amount == -1)

				{

					unlimited = false;

				}

				else

				{

					_weightBoost = 1.0f;

				}

				UpdateValues();

			}

			else if(card.cardData.boostType == CardBoostType.DecreaseCost)

			{

				_costBoost = 1.0f;

				UpdateValues();

			}

			else if(card.cardData.boostType == CardBoostType.Speed || card.cardData.boostType == CardBoostType.Teleport)

			{

				CreatePath(route);

			}


			DataChanged(SerializeType.Static);

	    }


		public void StartTrip()

		{

			stopped = false;



			// Set to -1 so the first TickUpdate increment lands on index 0. Each trip starts
			// empty: weight and isFull are reset here.
			pathI = -1;

			isFull = false;

			weight = 0;

		}



		public void StopTrip(bool deleteStops)

		{

			stopped = true;

		}



		public void IncreaseLevel(int buyAmount)

		{

			// Adds buyAmount levels at once; limits and cost are then recomputed for the new
			// level.
			level += buyAmount;

			UpdateValues();



			DataChanged(SerializeType.Static);

		}



		public void UpdateValues()

		{

			if(!unlimited)

			{

				baseWeightLimit = GameControl.game.values.GetTrainLimit(level);

				// The cast truncates: base 1000 with a 1.5 boost gives 1500; base 333 with 1.5
				// gives 499.
				weightLimit = (long)(baseWeightLimit * _weightBoost);



				// Cost comes from the game's buy amount for this level, scaled by the cost boost,
				// e.g. 200 with 0.8 gives 160.
				updateCost = GameControl.game.values.GetTrainUpdateCost(GameControl.game.GetBuyAmount(level),level) * _costBoost;

			}

			else

			{

				// Unlimited trains get the largest values, so the capacity check in
				// CheckForLoadCargo never caps a load.
				baseWeightLimit = long.MaxValue;

				weightLimit = long.MaxValue;



				updateCost = double.MaxValue;

			}

		}



		public void SetPath(List<Tile> path, List<TrainStation> route)

		{

			// Must run before path and pathL are replaced, since it walks the old path to
			// unregister from its tracks.
			ClearTracksPath();



			if(route != null)

			{

				// Detaches from the old first station before switching routes so the train isn't
				// listed at both.
				if(station != null)

					station.RemoveStationTrain(this);



				this.route = route;



				// An empty route leaves the train at no station.
				if(route.Count > 0)

					_station = route[0];

				else

					_station = null;



				if(station != null)

					station.AddStationTrain(this);

			}

			else

			{

				if(station != null)

					station.RemoveStationTrain(this);



				this.route.Clear();

			}



			this.path = path;



			pathI = 0;

			// A null path gives pathL 0 and hasPath false, which TickUpdate treats as nothing to
			// do.
			pathL = path != null ? path.Count : 0;

			hasPath = pathL > 0;



			if(hasPath)
            {

				UpdateTracksPath();

				// After registering on every new tile, all stops are rebuilt, since stops keyed by
				// old indexes would not match the new path.
				UpdateStops();

			}

		}



		public void CreatePath(List<TrainStation> newroute)

		{

			if(hasPath)

			{

				// Any running trip stops while the path is rebuilt.
				StopTrip(true);

				hasPath = false;

			}



			int count = newroute.Count;



			// Fewer than two stations cannot form a path; the route is still stored, and
			// TryToFindPath retries once it has at least two.
			if(count <= 1)

			{

				SetPath(null, new List<TrainStation>(newroute));

				return;

			}



			int i;



			List<Tile> newpath = new List<Tile>();



			TrainStation s1 = newroute[0];

			TrainStation s2;



			// A Teleport path is just the station tiles, one per station, so each tick jumps to
			// the next station.
			if(hasCard && card.cardData.boostType == CardBoostType.Teleport)

			{

				for(i = 0; i < count; i++)

				{

					s2 = newroute[i];

					newpath.Add(s2.tile);

				}

			}

			else

			{

				List<Tile> inc;



				for(i = 1; i < count; i++)

				{

					s2 = newroute[i];

					// Joins the map path for each consecutive pair of stations; s1 advances only
					// after a segment is found.
					inc = GameControl.game.map.FindPath(s1.tile, s2.tile);



					if(inc != null && inc.Count > 0)

					{

						newpath.AddRange(inc);

						s1 = s2;

					}

					else

					{

						// If a segment can't be found, the train keeps what was joined so far if
						// it has more than one tile, otherwise no path, and returns without
						// marking data changed.
						if(newpath.Count > 1)

						{

							SetPath(newpath, new List<TrainStation>(newroute));

						}

						else

						{

							SetPath(null, new List<TrainStation>(newroute));

						}

						return;

					}

				}

			}

			

			// Speed keeps the first and last tiles and every amount-th tile between. Example: 10
			// tiles with amount 3 gives count 9 and indexes 1, 4, 7, so the path becomes tiles 0,
			// 1, 4, 7, 9. The step is the card amount, so it has to be at least 1.
			if(newpath != null && hasCard && newpath.Count > 3 && card.cardData.boostType == CardBoostType.Speed)

			{

				List<Tile> inc = new List<Tile>();



				inc.Add(newpath[0]);

				count = newpath.Count - 1;

				for(i = 1; i < count; i += card.cardData.amount)

				{

					inc.Add(newpath[i]);

				}

				inc.Add(newpath[count]);

				newpath = inc;

			}



			// Copies are passed so later changes to newroute or the working list don't reach the
			// train's own lists.
			SetPath(new List<Tile>(newpath), new List<TrainStation>(newroute));

			DataChanged(SerializeType.Static);

		}



		public void Clear()

		{

			// Drops every stop and unregisters from tracks, but keeps the path and route lists.
			ClearCargo();

			ClearTracksPath();

		}



		public void CheckForUnloadCargo()

		{

			try
            {

				List<TrainCargo> cargoList;



				// Only cargo whose target sits at the current path index is handled.
				if(unloadingCargo.TryGetValue(pathI, out cargoList))

				{

					TrainCargo cargo;

					MaterialTransfer transfer;

					int i;

					int count = 0;



					for(i = 0; i < cargoList.Count; i++)

					{

						cargo = cargoList[i];

						if(GameControl.game.map.transfer.transfers.TryGetValue(cargo.transferID, out transfer))
	                    {

							if(cargo.amount > 0)
	                        {

		                        // If the target reports a required amount of 0, the load goes back
		                        // to its source instead of being delivered.
		                        if (transfer.target.CraftingRequiredAmount(transfer.type) == 0)
		                        {
                                    ReturnCargo(cargo);
                                    cargo.amount = 0;
		                            continue;
                                }


	                            if (inScreen)
	                            {
	                                // count numbers the cargo animations started at this stop.
	                                GameControl.game.AddMovingCargo(false, cargo, count);
	                            }

	                            switch(transfer.type)
	                            {
	                                // Passenger deliveries call DeliverPassenger on the Metropolis
	                                // target without the amount; other types add the carried
	                                // amount to the target.
	                                case ResourceType.Passenger:
	                                    {
	                                        (transfer.target as Metropolis).DeliverPassenger();
	                                    }
	                                    break;
	                                default:
	                                    {
	                                        transfer.target.AddResource(transfer.type, cargo.amount);
	                                    }
	                                    break;
	                            }

								// Weight is clamped at zero, and any unload frees room, so isFull
								// is cleared.
								weight -= cargo.amount;
								if(weight < 0)
									weight = 0;
	                            
	                            isFull = false;
	                            count++;

	                            // Amount is zeroed before RemoveStop so its ReturnCargo call gives
	                            // nothing back. A passenger stop ends after one delivery;
	                            // RemoveStop takes the cargo out of this list, so i steps back to
	                            // avoid skipping the next entry.
	                            cargo.amount = 0;
	                            if(transfer.type == ResourceType.Passenger)
	                            {
	                                RemoveStop(cargo);
	                                if(!cargoList.Contains(cargo))
	                                    i--;
	                            }
	                        }
					    }
	                    else
	                    {
							// The transfer no longer exists, so the stop is dropped, with the same
							// index step-back as above.
							RemoveStop(cargo);
							if(!cargoList.Contains(cargo))
								i--;
					    }
					}
	            }
            }
            catch(Exception e)
            {

                // Any exception ends unloading at this stop; it is logged remotely and to the
                // console.
                GameControl.game.gameSparks.LogError(e.Message,e.StackTrace);
                Debug.LogError(e.StackTrace);
                Debug.Log(e.Message);
                Debug.LogError(e.Message);

            }

		}



		public void CheckForLoadCargo()

		{

			try
            {

				List<TrainCargo> cargoList;



				if(loadingCargo.TryGetValue(pathI, out cargoList))

				{

					TrainCargo cargo;

					MaterialTransfer transfer;

					int i;

					// count is cached and lowered by hand whenever an entry is removed.
					int count = cargoList.Count;

					int moving = 0;

					long inc;



					for(i = 0; i < count; i++)

					{

						cargo = cargoList[i];

						if(GameControl.game.map.transfer.transfers.TryGetValue(cargo.transferID, out transfer))

						{

							// Disabled stops and a full train keep their entries but record a
							// warning and load nothing.
							if(!transfer.enabled)

							{

								cargo.warning = TrainWarningType.DisabledStop;

								continue;
							}



							if(isFull)

							{

								cargo.warning = TrainWarningType.TrainFull;

								continue;
							}


							// The amount to load comes from the transfer control, given the path
							// length plus three.
							inc = GameControl.game.map.transfer.CalculateTransferAmount(cargo, transfer, pathL+3);



							// Caps the load at free capacity: limit 1000, weight 900 and a request
							// of 250 give 100; at weight 1000 it gives 0 and a TrainFull warning.
							if(inc + weight > weightLimit)
							{

								inc = weightLimit - weight;

								if(inc == 0)

									cargo.warning = TrainWarningType.TrainFull;

								else

									cargo.warning = TrainWarningType.TrainAlmostFull;



							}
							

							if(inc > 0)
                            {
                                // Goods are taken from the source by its kind; engineers come from
                                // a Metropolis only when the target is a Fabricator, with the
                                // amount cast to int.
                                switch(transfer.target.type)
                                {
                                    case BuildingType.Metropolis:

		                                if(transfer.source.type == BuildingType.Warehouse)
		                                {
			                                (transfer.source as Warehouse).RemoveAmount(transfer.type, inc);
		                                }
		                                else if(transfer.source is ExtractorBuilding)
		                                {
			                                (transfer.source as ExtractorBuilding).storage.RemoveAmount(inc);
		                                }

                                        break;

                                    case BuildingType.Fabricator:

		                                if(transfer.source is Metropolis)
		                                {
											(transfer.source as Metropolis).RemoveEngineers((int)inc);
				                        }
		                                else if(transfer.source.type == BuildingType.Warehouse)
		                                {
			                                (transfer.source as Warehouse).RemoveAmount(transfer.type, inc);
		                                }
		                                else if(transfer.source is ExtractorBuilding)
		                                {
			                                (transfer.source as ExtractorBuilding).storage.RemoveAmount(inc);
		                                }

                                        break;

                                    default:

		                                if(transfer.source.type == BuildingType.Warehouse)
		                                {
			                                (transfer.source as Warehouse).RemoveAmount(transfer.type, inc);
		                                }
		                                else if(transfer.source is ExtractorBuilding)
		                                {
			                                (transfer.source as ExtractorBuilding).storage.RemoveAmount(inc);
		                                }
                                        break;

                                }

								// Amount is overwritten, not added, and weight grows by the same
								// value so unloading can subtract it.
								cargo.amount = inc;

								weight += inc;

								moving++;



								cargo.warning = TrainWarningType.None;


								if(inScreen)
								{
									GameControl.game.AddMovingCargo(true, cargo, moving);
								}

								// Once full, later entries and stops load nothing until an unload
								// or StartTrip clears isFull.
								if(weight >= weightLimit)
	                            {

									isFull = true;

	                            }

							}

						}

						else

						{

							// Transfer gone: the stop is dropped, and both i and count shrink
							// because the list got shorter.
							RemoveStop(cargo);
							if(!cargoList.Contains(cargo))
							{
								i--;
								count--;
							}

						}

					}
				}

            }

            catch(Exception e)

            {
				// On an error, all stops are rebuilt from scratch before logging.
				UpdateStops();

				GameControl.game.gameSparks.LogError(e.Message,e.StackTrace);

            }

		}



		public void AddStop(int transferID)

		{

			// Each transfer id is added once.
			if(transfers.Contains(transferID))

				return;



			MaterialTransfer transfer;

			if(GameControl.game.map.transfer.transfers.TryGetValue(transferID, out transfer))

			{

				// One pooled TrainCargo is shared by the loading list at the source index and the
				// unloading list at the target index, so both see the same amount.
				TrainCargo trainCargo = TrainCargo.Get(transferID);



				List<TrainCargo> cargoList;



				int path = transfer.sourcePath;

				if (!loadingCargo.TryGetValue(path, out cargoList))
				{

					cargoList = new List<TrainCargo>();

					loadingCargo[path] = cargoList;

				}

				if (!cargoList.Contains(trainCargo))
				{

					cargoList.Add(trainCargo);

					transferCargo.Add(transferID, trainCargo);

					transfers.Add(transferID);

				}



				path = transfer.targetPath;

				if (!unloadingCargo.TryGetValue(path, out cargoList))
				{

					cargoList = new List<TrainCargo>();

					unloadingCargo[path] = cargoList;

				}

				if (!cargoList.Contains(trainCargo))
				{

					cargoList.Add(trainCargo);

				}

			}

		}



		public void RemoveStop(int transferID)

		{

			TrainCargo cargo;

			if(transferCargo.TryGetValue(transferID, out cargo))

			{

				RemoveStop(cargo);

			}



		}


		public void RemoveStop(TrainCargo cargo)
		{
			// Ignores cargo that isn't registered on this train.
			if(!transfers.Contains(cargo.transferID))
				return;

			List<TrainCargo> cargoList;



			MaterialTransfer transfer;

			if(GameControl.game.map.transfer.transfers.TryGetValue(cargo.transferID, out transfer))

			{

				int path = transfer.sourcePath;

				// Removes the entry at the transfer's source and target indexes and drops any list
				// that becomes empty.
				if (loadingCargo.TryGetValue(path, out cargoList) && cargoList.Contains(cargo))
				{
					cargoList.Remove(cargo);
					if (cargoList.Count == 0)
					{
						loadingCargo.Remove(path);
					}

				}



				path = transfer.targetPath;

				if (unloadingCargo.TryGetValue(path, out cargoList) && cargoList.Contains(cargo))
				{
					cargoList.Remove(cargo);
					if (cargoList.Count == 0)
					{
						unloadingCargo.Remove(path);
					}
				}



				// Carried goods go back to the source before Store clears the amount.
				ReturnCargo(cargo);



				transferCargo.Remove(cargo.transferID);

				transfers.Remove(cargo.transferID);

				TrainCargo.Store(cargo);

			}
			else
			{
				// Without the transfer its indexes are unknown, so every path index is searched.
				for (int k = 0; k < pathL; k++)
				{
					if (loadingCargo.TryGetValue(k, out cargoList) && cargoList.Contains(cargo))
					{
						cargoList.Remove(cargo);
						if (cargoList.Count == 0)
						{
							loadingCargo.Remove(k);

						}

					}
					if (unloadingCargo.TryGetValue(k, out cargoList) && cargoList.Contains(cargo))
					{
						cargoList.Remove(cargo);
						if (cargoList.Count == 0)
						{
							unloadingCargo.Remove(k);
						}
					}
				}
			}

		}

		public void ReturnCargo(TrainCargo cargo)
		{

			// Only a nonzero load is returned; callers zero the amount themselves.
			if(cargo.amount > 0)
			{
				MaterialTransfer transfer;

				if (GameControl.game.map.transfer.transfers.TryGetValue(cargo.transferID, out transfer))
				{
					// Reverses the loading in CheckForLoadCargo: warehouse and extractor storage
					// get the amount back, and engineers are returned by removing a negative
					// count.
					if(transfer.source.type == BuildingType.Warehouse)
						(transfer.source as Warehouse).AddAmount(transfer.type, cargo.amount);
					else if(transfer.target.type == BuildingType.Fabricator && transfer.source is Metropolis)
						(transfer.source as Metropolis).RemoveEngineers(-(int)cargo.amount);
					else if(transfer.source is ExtractorBuilding)
						(transfer.source as ExtractorBuilding).storage.StoreAmount(cargo.amount);
				}
				else
				{
					// RemoveStop only calls back here when the transfer exists, so this pair of
					// calls cannot loop.
					RemoveStop(cargo);
				}
			}

		}



		public void ClearCargo()

		{

			int i;

			int count = transfers.Count;



			TrainCargo cargo;



			// Cargo goes back to the pool without ReturnCargo, so carried amounts are not given
			// back to sources; each transfer is also removed from the transfer control.
			for(i = count-1; i >= 0; i--)

			{

				if(transferCargo.TryGetValue(transfers[i], out cargo))

				{

					TrainCargo.Store(cargo);

				}



				GameControl.game.map.transfer.RemoveTrainTransfer(transfers[i]);

			}



			transfers.Clear();

			transferCargo.Clear();

			loadingCargo.Clear();

			unloadingCargo.Clear();

		}



		public void ClearTracksPath()

		{

			if(path != null)

			{

				for(int i = pathL-1; i>=0; i--)

				{

					// Tiles whose building is gone are skipped.
					if(path[i].hasBuilding)

					{

						(path[i].building as TrainTracks).RemoveTrain(this);

					}

				}

			}

		}







		public void UpdateTracksPath()

		{

			if(path != null)

			{

				// Assumes every path tile still has a TrainTracks building.
				for(int i = pathL-1; i>=0; i--)

				{

					(path[i].building as TrainTracks).AddTrain(this);

				}

			}

		}



		public void TracksDeleted(TrainTracks tracks)

		{

			if(path != null)

			{

				// A deleted station is dropped from the route, then all stops are cleared and the
				// path is rebuilt from the remaining stations.
				if(tracks is TrainStation && route.Contains(tracks as TrainStation))

				{

					route.Remove(tracks as TrainStation);

				}

				Clear();

				CreatePath(route);

			}

		}



		public void UpdateStops()

		{

			// Sets the flag read by stopsUpdated, then TrainRouteControl clears and refills all
			// stops.
			_stationsUpdated = true;

			TrainRouteControl.FindAllPossibleStops(this);

		}


		public void DataChanged (SerializeType type)
		{
			// Only static data marks the train dirty.
			if(type == SerializeType.Static)
				changedData = true;
		}

		public void Serialize (SerializeType type, out object data)
		{
			data = null;

			if(type == SerializeType.Static)
			{
				if(changedData)
				{
					stringData.Length = 0;
					// Format is id|name|level|autoStops|cardID, then one id per route station; "0"
					// means no card. Example: 3|Train3|2|True|0|5|8.
					stringData.Append(String.Empty + id + '|' + name + '|'
						+ level + '|' + autoStops);
					stringData.Append(String.Empty + '|' + (hasCard ? card.cardData.cardID : "0"));

					if(route.Count > 0)
					{
						for(int i = 0; i < route.Count; i++)
						{
							stringData.Append(String.Empty + '|' + route[i].id);
						}
					}
					changedData = false;
				}



				// When nothing is dirty, the cached string is returned unchanged.
				data = stringData.ToString();
			}
		}

		public void Deserialize (object data, SerializeType type)
		{

			if(type == SerializeType.Static)
			{
				// Expects the string already split at '|'; Convert.ToBoolean reads the True or
				// False that Serialize wrote.
				string [] st = data as string[];
				id = Convert.ToInt32(st[0]);
				name = st[1];

				level = Convert.ToInt32(st[2]);

				autoStops = Convert.ToBoolean(st[3]);

				string cardID = st[4];
				if(cardID!="0")
				{
					GameControl.game.cards.ActivateCard(this, cardID);
				}
				
				// Keeps IDCOUNT above every loaded id.
				if(id >= IDCOUNT)
					IDCOUNT = id+1;

				UpdateValues();

			}

			// Forces the next Serialize to rebuild its string.
			changedData = true;
		}
	}



	/// <summary>
	/// Pooled cargo entry for one transfer: transferID links it to the MaterialTransfer, amount is
	/// what the train carries for it, and warning is the last load status.
	/// </summary>
	public class TrainCargo
	{
		static List<TrainCargo> _pool = new List<TrainCargo>();



		public static TrainCargo Get(int transferID)

		{

			TrainCargo n;



			if(_pool.Count > 0)

			{

				// Reuses the first pooled entry, which Store already cleared; only transferID is
				// set.
				n = _pool[0];

				_pool.RemoveAt(0);

			}

			else

			{

				n = new TrainCargo();

			}



			n.transferID = transferID;



			return n;

		}



		public static void Store(TrainCargo stop)

		{

			stop.Clear();



			// An entry stored twice is pooled once, so Get never hands the same object out twice.
			if(!_pool.Contains(stop))
			{
				_pool.Add(stop);
			}

		}



		public int transferID;

		public long amount;

		public TrainWarningType warning;



		public TrainCargo()

		{

			Clear();

		}



		/// <summary>
		/// transferID is kept; only the load state resets.
		/// </summary>
		public void Clear()

		{

			amount = 0;

			warning = TrainWarningType.None;

		}

	}

}
