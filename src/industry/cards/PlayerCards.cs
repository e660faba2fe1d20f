/*
 * Tracks the player's cards. ownedCards maps each card id to one Card whose usage count grows with
 * each copy added, ownedCardsList keeps the same cards in insertion order, and myCards is the raw
 * id list. ActivateCard and DeactivateCard apply a card to a receiver. Except for train cards,
 * they then reselect the current tile and rebuild the production statistics.
 */
using System.Collections.Generic;
using UnityEngine;
using meldenex.assets.values;
using meldenex.control;
using meldenex.data;
using meldenex.data.location;
using meldenex.serialize;

namespace meldenex.industry.cards
{
    public class PlayerCards
    {
        public List<string> myCards;
        public Dictionary<string, Card> ownedCards;
        public List<Card> ownedCardsList;
        public bool loadedOnLine;

        public PlayerCards()
        {
            ownedCards = new Dictionary<string, Card>();
            ownedCardsList = new List<Card>();
            loadedOnLine = false;
        }

        public int GetMaxUsages(string cardID)
        {
            if (ownedCards.ContainsKey(cardID))
                return ownedCards[cardID].maxUsages;
            return 0;
        }

        public void RefreshMyCards(List<string> cards)
        {
            // Usages are cleared before re-adding, so each card's count ends equal to how often
            // its id appears in the new list.
            ResetUsages();
            UpdateMyCards(cards);
            myCards = cards;
            GameControl.game.gameData.DataChanged(SerializeType.Static);
        }

        public void AddCards(List<string> cards)
        {
            if (cards != null && cards.Count > 0)
            {
                for (int i = 0, count = cards.Count; i < count; i++)
                {
                    AddCard(cards[i]);
                    // Ids are appended to myCards only when it is not null.
                    if (myCards != null)
                    {
                        myCards.Add(cards[i]);
                        GameControl.game.gameData.DataChanged(SerializeType.Static);
                    }
                }
            }
        }

        public void UpdateMyCards(List<string> cards)
        {
            if (cards != null && cards.Count > 0)
            {
                for (int i = 0, count = cards.Count; i < count; i++)
                    AddCard(cards[i]);
            }
        }

        public void AddCard(string cardID)
        {
            CardEntry cardData = GameControl.game.values.cards.GetCard(cardID);
            // An unknown id yields an entry equal to default(CardEntry) and is ignored. A repeated
            // id adds a usage to the existing Card instead of creating a second Card.
            if (!cardData.Equals(default(CardEntry)))
            {
                if (!ownedCards.ContainsKey(cardData.cardID))
                {
                    ownedCards[cardData.cardID] = new Card(cardData, 0);
                    ownedCardsList.Add(ownedCards[cardData.cardID]);
                }
                ownedCards[cardData.cardID].IncreaseUsages();
            }
        }

        public void ActivateCard(ICardReceiver receiver, string cardID)
        {
            if (!ownedCards.ContainsKey(cardID))
                return;
            CardEntry cardData = GameControl.game.values.cards.GetCard(cardID);
            // The Card decides whether it can be applied to this receiver; the receiver is changed
            // only when that returns true.
            if (ownedCards[cardData.cardID].ActivateCard(receiver))
            {
                receiver.ActivateCard(ownedCards[cardData.cardID]);
                GameControl.game.soundControl.Play(Sounds.CityUpgrade);

                if (cardData.buildingType != BuildingType.Train)
                {
                    Tile currentTile = GameControl.game.currentTile;
                    // Runs OnSelectTile again for the current tile after the change, then rebuilds
                    // both production tables for the map.
                    GameControl.game.SelectNone();
                    GameControl.game.OnSelectTile(currentTile);
                    GameControl.game.production.UpdateAll(GameControl.game.map);
                }
            }
        }

        public void DeactivateCard(ICardReceiver receiver, CardEntry cardData)
        {
            if (!ownedCards.ContainsKey(cardData.cardID))
                return;
            // Deactivation has no such check: the Card and the receiver are both reverted whenever
            // the id is owned.
            ownedCards[cardData.cardID].DeactivateCard();
            receiver.DeactivateCard(ownedCards[cardData.cardID]);
            if (cardData.buildingType != BuildingType.Train)
            {
                Tile currentTile = GameControl.game.currentTile;
                GameControl.game.SelectNone();
                GameControl.game.OnSelectTile(currentTile);
                GameControl.game.production.UpdateAll(GameControl.game.map);
            }
        }

        public void ResetUsages()
        {
            foreach (KeyValuePair<string, Card> card in ownedCards)
            {
                card.Value.ResetUsages();
            }
        }
    }
}
