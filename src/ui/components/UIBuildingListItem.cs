/*
 * Base class for the rows of the building list: a recyclable list item that can also be ticked.
 * TickUpdate does nothing unless a subclass overrides it.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using meldenex.data;
using meldenex.ui.building;
using meldenex.control;
using meldenex.map;
using meldenex.industry;
using RecyclableListView;

namespace meldenex.ui.components
{
    /// <summary>
    /// Subclasses override TickUpdate to refresh their labels and Clear to drop their data before
    /// reuse.
    /// </summary>
    public class UIBuildingListItem : RecyclableListItemBase, ITickable
    {
        public virtual void TickUpdate()
        {
        }

        public override void Clear()
        {
            base.Clear();
        }
    }
}
