/*
 * Builds train stops and retries failed paths. FindAllPossibleStops clears a train's cargo, and
 * for every building beside its path FindDestination looks ahead for buildings that request what
 * it produces. AddDestinationBuildings creates a transfer for each match, records its source and
 * target path indexes and registers it with Train.AddStop. FindTypeBuildingStops does the same for
 * one building, both as a target for producers at or before it and as a source for requesters at
 * or after it. TryToFindPath is a coroutine that periodically rebuilds paths for trains with a
 * route but no path.
 */
using System;

using System.Collections;

using System.Collections.Generic;

using UnityEngine;

using meldenex.control;

using meldenex.data;

using meldenex.industry.transfer;



namespace meldenex.industry.transport

{

	public class TrainRouteControl

	{
        /// <summary>
        /// One WaitForSeconds is created and reused, so each retry cycle waits 5.1 seconds without
        /// a new allocation.
        /// </summary>
        static WaitForSeconds wait = new WaitForSeconds(5.1f);


		public TrainRouteControl()

		{

		}



		public static IEnumerator TryToFindPath()

		{

			while(true)

			{

				if(GameControl.game.map != null)

				{
                    try
                    {
                        float startTime = Time.realtimeSinceStartup;
                        // Retries only trains with at least two stations and no path. After one
                        // second of real time the batch stops, and the next cycle starts again
                        // from the first train.
                        int count = GameControl.game.map.trains.Count;
                        for (int i = 0; i < count; i++)
                        {
                            Train train = GameControl.game.map.trains[i];
                            if (!train.hasPath && train.route.Count > 1)
                            {
                                train.CreatePath(train.route);
                                if (Time.realtimeSinceStartup - startTime >= 1.0f)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    catch(Exception e)
                    {

                        // A failure ends this cycle's batch, but the loop keeps running.
                        GameControl.game.gameSparks.LogError(e.Message,e.StackTrace);

                    }
                }

				yield return wait;

			}

		}





		public static void FindTypeBuildingStops(Train train, ResourceType type, Building building, TrainTracks buildingTracks)
		{

			// Index of the building's tracks on the path; -1 means it is not on the path, and
			// nothing is added.
			int startPath = train.path.IndexOf(buildingTracks.tile);



			Building builder;

			List<Building> builders;

			int j, k, l, m;



			List<ResourceType> inputTypes = building.GetRequestTypes();
			l = (inputTypes!=null) ? inputTypes.Count : 0;



			if(startPath >= 0)

			{

				ResourceType t;

				TrainTracks t1;

				if (l > 0)
				{
					// Producers from tile 0 up to the building's own tile supply it, so each
					// transfer loads at index m and unloads at startPath.
					for (m = 0; m <= startPath; m++)
					{
						t1 = train.path[m].building as TrainTracks;
						if (t1.buildingNeighboors != null)
						{

							for (j = t1.neighboors - 1; j >= 0; j--)
							{
								builder = t1.buildingNeighboors[j];

								if (building == builder)
									continue;

								for (k = 0; k < l; k++)
								{

									t = inputTypes[k];

									if (builder.HasProductionType(t))
									{

										MaterialTransfer transfer = GameControl.game.map.transfer.AddTrainTransfer(t, builder, building, train);

										if (transfer != null)
										{

											transfer.SetupPath(m, startPath);

											train.AddStop(transfer.id);

										}

									}
								}
							}
						}
					}



				}


				// As a source, the building serves requesters at its own tile and later;
				// warehouses also pass on each type they request.
				if(type != ResourceType.NULL)
				{

					if (building.HasProductionType(type))
					{
						for (m = startPath; m < train.pathL; m++)
						{
							t1 = train.path[m].building as TrainTracks;

							builders = t1.GetRequestBuildings(type);

							if (builders != null)
							{
								AddDestinationBuildings(train, type, building, builders, startPath, m);
							}

							if(building is Warehouse && inputTypes != null)
							{
								for(j = inputTypes.Count-1; j>=0; j--)
								{
									type = inputTypes[j];
									builders = t1.GetRequestBuildings(type);

									if(builders != null)
									{
										AddDestinationBuildings(train, type, building, builders, startPath, m);
									}

								}
							}
						}
					}
				}

			}



		}



		public static void FindAllPossibleStops(Train train)

		{

			// Stops are rebuilt from scratch; every path tile is assumed to hold TrainTracks.
			train.ClearCargo();



			TrainTracks t;

			for(int i = 0; i < train.pathL; i++)

			{

				t = train.path[i].building as TrainTracks;

				if(t.buildingNeighboors != null)

				{

					for(int j = t.neighboors - 1; j >= 0; j--)

					{

						FindDestination(train, i, t, t.buildingNeighboors[j]);



					}

				}

			}

		}



		static void FindDestination(Train train, int pathStart, TrainTracks sourceTracks, Building sourceBuilding)

		{



			TrainTracks t;



			// Targets are searched from the source's own index to the end, so loading never comes
			// after unloading on the path.
			for(int i = pathStart; i < train.pathL; i++)

			{

				t = train.path[i].building as TrainTracks;
                int n;

					ResourceType type = sourceBuilding.GetProductionType();



					List<Building> builders = t.GetRequestBuildings(type);



					if(builders != null)

					{
						AddDestinationBuildings(train, type, sourceBuilding, builders, pathStart, i);

					}

				if(sourceBuilding is Warehouse)
				{
					List<ResourceType> types = sourceBuilding.GetRequestTypes();
					if(types != null)
					{
						for(n = types.Count-1; n>= 0; n--)
						{
							type = types[n];
							builders = t.GetRequestBuildings(type);

							if(builders != null)
							{
								AddDestinationBuildings(train, type, sourceBuilding, builders, pathStart, i);
							}
						}
					}

				}

			}
		}



		static void AddDestinationBuildings(Train train, ResourceType type, Building sourceBuilding, List<Building> targetBuildings, int sourcePath, int targetPath)

		{

			TransferControl t = GameControl.game.map.transfer;

			for(int i = targetBuildings.Count-1; i >= 0; i--)

			{

				// A building is never its own target; a null from AddTrainTransfer means no
				// transfer was made and no stop is added.
				if(sourceBuilding == targetBuildings[i])

					continue;



				MaterialTransfer transfer = t.AddTrainTransfer(type, sourceBuilding, targetBuildings[i],train);



				if(transfer != null)

				{

					transfer.SetupPath(sourcePath, targetPath);

					train.AddStop(transfer.id);

				}

            }

		}
	}
}
