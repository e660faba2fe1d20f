/*
 * Shows the card placed on one building and the owned cards that could go on it, and lets the
 * player place a card or pay tech points to remove it. Open stores the receiver, then fills the
 * tech-point label, the placed-card view and the card grid. The RecyclableList calls OnItemLoaded
 * for each row, and each row gets this panel as its card provider. CardSelected and OnRemoveCard
 * change the receiver through GameControl's card control and then refresh the views. The receiver
 * is set only between Open and CloseWindow, so every handler depends on Open having run first.
 */
using System.Collections.Generic;
using RecyclableListView;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using meldenex.assets.values;
using meldenex.control;
using meldenex.data;
using meldenex.industry.cards;
using meldenex.ui.components;
using meldenex.utils;

namespace meldenex.ui.panels
{
    public class UICardsBuilding : UIVisible, IUICardProvider
    {
        /// <summary>
        /// Cards per grid row. The row count is the card count divided by this and rounded up, so 7
        /// cards give 3 rows.
        /// </summary>
        public const int Columns = 3;
        public GameObject CardTemplate;
        public UICard PlacedCard;
        public RecyclableList cardList;
        public TextMeshProUGUI labelTechPoints;
        public TextMeshProUGUI labelRemoveCost;
        public Button RemoveCard;
        public Button Close;
        /// <summary>
        /// The building being edited. It is null once the window closes.
        /// </summary>
        ICardReceiver receiver;
        /// <summary>
        /// Rebuilt on every UpdateAvailableCards call and exposed through the provider interface
        /// that rows receive in OnItemLoaded.
        /// </summary>
        public List<CardEntry> cardsDataList { get; set; }

        public void Awake()
        {
            cardList.onItemLoaded += OnItemLoaded;
            Close.onClick.AddListener(CloseWindow);
            RemoveCard.onClick.AddListener(OnRemoveCard);
        }

        /// <summary>
        /// The cast assumes every list item is a UICardRow. Each row gets its own index and the
        /// column count.
        /// </summary>
        void OnItemLoaded(RecyclableListItemBase item)
        {
            (item as UICardRow).Setup(this, item.Index, Columns);
        }

        void OnRemoveCard()
        {
            // The cost comes from the placed card. It is checked against tech points here as well,
            // not only through the button's interactable state.
            double cost = GameControl.game.values.CardRemoveCost(receiver.card.cardData);
            if (cost <= GameControl.game.map.techPoints)
            {
                GameControl.game.map.techPoints -= cost;
                labelTechPoints.text = Formater.FormatNumber(GameControl.game.map.techPoints);
                // Deactivates the card data currently shown in PlacedCard, which UpdatePlacedCard
                // set from the receiver.
                GameControl.game.cards.DeactivateCard(receiver, PlacedCard.cardData);
                UpdatePlacedCard();
                // The grid is cleared and rebuilt so the removed card can show up again among the
                // available cards.
                cardList.Clear();
                UpdateAvailableCards();
                GameControl.game.soundControl.Play(Sounds.GenericClose);
            }
        }

        public void Open(ICardReceiver receiver)
        {
            // The receiver must be stored first, because both update calls below read it.
            this.receiver = receiver;
            gameObject.SetActive(true);
            OpenWindow();
            labelTechPoints.text = Formater.FormatNumber(GameControl.game.map.techPoints);
            UpdatePlacedCard();
            UpdateAvailableCards();
            GameControl.game.soundControl.Play(Sounds.OpenSmartex);
        }
        void UpdateAvailableCards()
        {
            cardsDataList = new List<CardEntry>();
            Card c;
            int l = GameControl.game.cards.ownedCardsList.Count;
            for (int i = 0; i < l; i++)
            {
                c = GameControl.game.cards.ownedCardsList[i];
                // Only cards for the receiver's building type that still have usages are offered.
                if (c.cardData.buildingType == receiver.type && c.HasUsages())
                {
                    cardsDataList.Add(c.cardData);
                }
            }
            // The count is divided as a float before rounding up. Integer division would turn 4/3
            // into 1 and drop the last partial row. An empty list gives 0 rows.
            int rows = Mathf.CeilToInt((float) cardsDataList.Count/Columns);
            cardList.Create(rows, GameControl.game.uiGame.cards);
        }

        void UpdatePlacedCard()
        {
            if (receiver.hasCard)
            {
                double removeCost = GameControl.game.values.CardRemoveCost(receiver.card.cardData);
                PlacedCard.Setup(null, receiver.card.cardData, 1);
                PlacedCard.gameObject.SetActive(true);
                labelRemoveCost.text = Formater.FormatNumber(removeCost);
                // The remove button is enabled only when the player can afford the removal.
                RemoveCard.interactable = removeCost <= GameControl.game.map.techPoints;
            }
            else
            {
                PlacedCard.gameObject.SetActive(false);
                labelRemoveCost.text = string.Empty;
                RemoveCard.interactable = false;
            }
        }

        /// <summary>
        /// Ignored while a card is already placed, so the old card must be removed first. Only the
        /// placed-card view is refreshed afterwards, not the grid.
        /// </summary>
        public void CardSelected(UICard card)
        {
            if(receiver.hasCard) return;
            GameControl.game.cards.ActivateCard(receiver, card.cardData.cardID);
            UpdatePlacedCard();
        }

        public override void CloseWindow()
        {
            base.CloseWindow();
            cardList.Clear();
            receiver = null;
            gameObject.SetActive(false);        
        }
    }
}
