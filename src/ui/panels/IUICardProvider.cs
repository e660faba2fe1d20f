/*
 * Supplies a list of CardEntry data and receives a callback when a UICard is selected.
 */
using System.Collections.Generic;
using meldenex.assets.values;
using meldenex.ui.components;

namespace meldenex.ui.panels{
    public interface IUICardProvider{
        List<CardEntry> cardsDataList { get; set; }

        void CardSelected (UICard card);
    }
}
