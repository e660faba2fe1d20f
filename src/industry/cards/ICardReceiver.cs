/*
 * Contract for a building that holds one card, with calls to activate or deactivate it.
 */
using UnityEngine;
using meldenex.data;

namespace meldenex.industry.cards {
    public interface ICardReceiver {
        BuildingType type {get; set;}
        Card card { get; set; }
        bool hasCard { get; set; }
        void ActivateCard(Card card);
        void DeactivateCard (Card card);
    }
}
