/*
 * One recycled list row that shows a slice of the provider's cardsDataList. Each card slot gets
 * its entry and its maximum usages from the card controller.
 */
using RecyclableListView;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using meldenex.assets.values;
using meldenex.control;
using meldenex.data;
using meldenex.ui.panels;
using meldenex.utils;

namespace meldenex.ui.components {
	public class UICardRow : RecyclableListItemBase {
        
        public   List<UICard> cards;

        public void Setup(IUICardProvider uicards, int row, int cols) {
           

            int i = (row * cols);
            // For example, row 2, cols 4 and 10 entries give i = 8 and end = 8 + min(4, 2) = 10,
            // so two slots are filled.
            int end = i + Mathf.Min(cols, uicards.cardsDataList.Count - i); 

            int counter = 0;
            int usages;
            for (; i < end; i++) {
                usages = GameControl.game.cards.GetMaxUsages(uicards.cardsDataList[i].cardID);

                cards[counter].Setup(uicards, uicards.cardsDataList[i], usages);
                cards[counter].gameObject.SetActive(true);
                counter++;
            }

            if (counter - 1 < cards.Count) {
                // Slots past the last filled one are hidden, so a recycled row shows nothing left
                // over from its previous data.
                for (i = counter; i < cards.Count; i++) {
                    cards[i].gameObject.SetActive(false);
                }

            }

        }
        
    }
}
