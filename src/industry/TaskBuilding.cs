/*
 * Counts down the remaining quantity of a single required ingredient as matching resources are
 * delivered, and calls Complete once none is left; production, ticking and levelling do nothing
 * here, and only id, tile id and friendliness are saved.
 */
using System.Collections.Generic;

using meldenex.data;
using meldenex.data.location;
using meldenex.resources;

namespace meldenex.industry
{
	public class TaskBuilding : FactoryBuilding
	{
		public int friendliness;

		public TaskBuilding(Tile tile,
		                    FactoryResource factoryResource)
			: base(tile,
			       factoryResource)
		{
		}

		public virtual void Complete()
		{
		}

		void CheckComplete()
		{
			// Deliveries can overshoot: with 10 remaining, deliveries of 4 and then 7 leave -1,
			// which still completes.
			if (factoryResource.ingredient1.quantity <= 0)
			{
				// Setting the type to NULL stops later deliveries of that resource from matching
				// in AddResource.
				factoryResource.ingredient1.type = ResourceType.NULL;
				Complete();
			}
		}

		public override void AddResource(ResourceType type,
		                                 long amount)
		{
			if (factoryResource.ingredient1.type == type)
			{
				factoryResource.ingredient1.quantity -= amount;
				CheckComplete();
			}
		}

		public override Dictionary<string, object> Serialize()
		{
			var json = new Dictionary<string, object>();
			json.Add(Fields.Id, id);
			json.Add(Fields.TileId, tile.id);
			json.Add(Fields.Friendliness, friendliness);
			return json;
		}

		public override void Deserialize(Dictionary<string, object> data)
		{
			object value = null;
			// An absent key leaves the current value unchanged; Convert.ToInt32 accepts whichever
			// numeric type the loaded data boxed.
			if (data.TryGetValue(Fields.Id, out value))
			{
				id = System.Convert.ToInt32(value);
			}

			if (data.TryGetValue(Fields.Friendliness, out value))
			{
				friendliness = System.Convert.ToInt32(value);
			}
		}

		public override void UpdateValues()
		{
		}

		public override void Produce()
		{
		}

		public override void TickUpdate()
		{
		}

		public override void IncreaseLevel(int buyAmount)
		{
		}
	}
}
