/*
 * Pairs a resource type with an extractor to load from and a building to unload at, each with its
 * track tile, plus progress flags; stops come from one static shared pool through Get and go back
 * through Store.
 */
using System.Collections.Generic;

using UnityEngine;

using meldenex.data;
using meldenex.data.location;

namespace meldenex.industry.transport
{
	public class TrainStop
	{
		public ResourceType type;

		public Tile sourceTracks;
		public ExtractorBuilding source;

		public Tile targetTracks;
		public Building target;

		public long amount;
		public bool current;
		public bool done;
		public bool enabled;
		public TrainWarningType warning;

		public TrainStop()
		{
			Clear();
		}

		public void Clear()
		{
			sourceTracks = null;
			source = null;
			targetTracks = null;
			target = null;
			amount = 0;
			enabled = true;
			done = false;
			current = false;
			warning = TrainWarningType.None;
		}

		/// <summary>
		/// The copy shares the endpoints but starts with amount zero and reset flags, whether it is
		/// new or pooled.
		/// </summary>
		public TrainStop Clone()
		{
			return Get(type,
			           sourceTracks,
			           source,
			           targetTracks,
			           target);
		}

		static List<TrainStop> _pool = new List<TrainStop>();
		public static TrainStop Get(ResourceType type, Tile sourceTracks, ExtractorBuilding source, Tile targetTracks, Building target)
		{
			TrainStop stop;
			if (_pool.Count > 0)
			{
				stop = _pool[0];
				_pool.RemoveAt(0);					
			}
			else
			{
				stop = new TrainStop();
			}
			stop.type = type;
			stop.sourceTracks = sourceTracks;
			stop.source = source;
			stop.targetTracks = targetTracks;
			stop.target = target;
			return stop;
		}

		public static void Store(TrainStop stop)
		{
			// Clearing before pooling makes every reused stop start reset; Get then sets type,
			// because Clear leaves it.
			stop.Clear();
			_pool.Add(stop);
		}
	}
}
