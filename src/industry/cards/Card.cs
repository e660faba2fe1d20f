/*
 * Holds a boost card's data, a multiplier derived from it and a usage count checked against a
 * limit. A building can use it only when a usage is left and its type matches the card's building
 * type.
 */
using UnityEngine;
using meldenex.assets;
using meldenex.assets.values;

namespace meldenex.industry.cards{
	public class Card{
		public float percent;
		public int usages;
		public int maxUsages;
		public CardEntry cardData;

		public Card(CardEntry cardData, int maxUsages){
			this.cardData = cardData;
			this.maxUsages = maxUsages;
			usages = 0;
			percent = 0;

			switch (cardData.boostType) {
			case data.CardBoostType.QuestReward:
				case data.CardBoostType.QuestsXP:
				case data.CardBoostType.QuestRequirements:
				case data.CardBoostType.AreaCoins:
				case data.CardBoostType.AreaProduction:
				case data.CardBoostType.Production:
				case data.CardBoostType.Storage:
				case data.CardBoostType.ResourcesIncrease:
				case data.CardBoostType.Colonists:
					// Boosts become a factor above 1: amount 25 gives 1.25.
					percent = 1 + cardData.amount / 100f;
				break;
				case data.CardBoostType.DecreaseCost:
				case data.CardBoostType.Materials:
					// Reductions become a factor below 1: amount 25 gives 0.75. Types not listed
					// leave percent at 0.
					percent = 1 - cardData.amount / 100f;
				break;
				case data.CardBoostType.CoinBoost:
					percent = 1 + cardData.amount / 100f;
				break;
			default:
				break;
			}
		}

		public void IncreaseUsages(){
			maxUsages += 1;
		}

		public bool HasUsages(){
			return usages < maxUsages;
		}

		public void ResetUsages(){
			// Only the limit is cleared; usages stays the same, so HasUsages is false until
			// IncreaseUsages raises the limit above it.
			maxUsages = 0;
		}

		public bool ActivateCard(ICardReceiver receiver){
			//Idiot check.
			if (!HasUsages ()) {
				return false;
			}

			if (receiver.type != cardData.buildingType) {
				return false;
			}

			//Add the usage.
			usages = Mathf.Clamp (usages+1, 0, maxUsages);

			//Return true if the card ius usable.
			return true;
		}

		public void DeactivateCard(){
			// The clamp keeps usages between 0 and maxUsages, so deactivating an unused card
			// leaves it at 0.
			usages = Mathf.Clamp (usages-1, 0, maxUsages);
		}
	}
}
