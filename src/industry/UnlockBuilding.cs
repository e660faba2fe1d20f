using UnityEngine;


using meldenex.industry;

using meldenex.data.location;

using meldenex.data;

using meldenex.resources;

using meldenex.control;



namespace meldenex.industry

{
    /// <summary>

    /// Building that unlocks a map area, extends FactoryBuilding

    /// </summary>

	public class UnlockBuilding : FactoryBuilding

	{

		/// <summary>

		/// Initializes a new instance of the <see cref="UnlockBuilding"/> class.

		/// </summary>

		/// <param name="tile">Tile.</param>

		public UnlockBuilding(Tile tile) : base(tile, new FactoryResource(ResourceType.NULL, 0, 0, 0, 0))

		{

			type = BuildingType.Unlock;

			name = "Unlock Area "+tile.area.level;

		}

		public void UnlockArea()
		{
			GameControl.game.UnlockArea(this);
		}
		public override void AddResource(ResourceType type, long amount)
		{

		}

		#region implemented abstract members of FactoryBuilding

		/// <summary>

		/// Determines whether this instance has crafting requirement the specified type.

		/// </summary>

		/// <returns><c>true</c> if this instance has crafting requirement the specified type; otherwise, <c>false</c>.</returns>

		/// <param name="type">Type.</param>

		public override bool HasCraftingRequirement (ResourceType type)

		{

			return false;

		}

		/// <summary>

		/// Determines whether this instance has production type the specified type.

		/// </summary>

		/// <returns><c>true</c> if this instance has production type the specified type; otherwise, <c>false</c>.</returns>

		/// <param name="type">Type.</param>

		public override bool HasProductionType (ResourceType type)

		{



			return false;

		}



		/// <summary>

		/// Updates the values.

		/// </summary>

		public override void UpdateValues ()

		{

		}

		public override void Produce ()
		{
		}

		public override void IncreaseLevel (int buyAmount)
		{
		}



		#endregion

		

		

		#region ITickable implementation

		public override void TickUpdate ()
		{
		}

     #endregion

	}

}
