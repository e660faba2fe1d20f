using UnityEngine;
using meldenex.data;

namespace meldenex.assets.values
{
	public struct CardEntry
	{
		public readonly string cardID;								// ID for this card.
		public readonly BuildingType buildingType;		// Building type which this card boost
		public readonly CardBoostType boostType;			// Card boost type EffCost, EffTime, AddSpace.
		public readonly string description;						// Description text.
		public readonly int amount;										// Amount to increase/decrease based on boost type.
		public readonly CardRarityType rarity;				// Card rarity.
		public readonly ResourceType type1;						// First resource that this card can boost. Optional. Default = NULL
		public readonly ResourceType type2;						// Second resource that this card can boost. Optional. Default = NULL

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="cardID"></param>
		/// <param name="buildingType"></param>
		/// <param name="boostType"></param>
		public CardEntry(string cardID, BuildingType buildingType, CardBoostType boostType, string description, int amount, CardRarityType rarity, ResourceType type1 = ResourceType.NULL, ResourceType type2 = ResourceType.NULL)
		{
			this.cardID = cardID;
			this.buildingType = buildingType;
			this.boostType = boostType;
			this.description = description;
			this.amount = amount;
			this.rarity = rarity;
			this.type1 = type1;
			this.type2 = type2;
		}
	}
}
