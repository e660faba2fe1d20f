/*
 * Runs the tech tree window: tabs choose which page of items is visible, and selecting an item
 * opens the UITechItemInfo panel. Start collects every UITechItemTab under Tabs and every
 * UITechItem under Pages, inactive ones included, subscribes Show and OnOpenItem to their
 * selection events, and refreshes once. UpdateItems reads the current map to mark each item as
 * unlocked, built or new. At tech level 1 it swaps the tab set for a locked panel that matches the
 * planet. maintabs is set only by SetTabs, and UpdateItems uses it in both branches, so SetTabs
 * has to run before any refresh. Refreshes after opening or page switches are deferred by 0.01 s
 * through DOVirtual.
 */
using DG.Tweening;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using meldenex.control;
using meldenex.data;
using meldenex.data.location;
using meldenex.ui.components;

namespace meldenex.ui.panels
{
    [System.Serializable]
    public class UITechTree : UIWindow
    {
        #region Types

        /// <summary>
        /// Links one page GameObject to the resource type that Show uses to select it.
        /// </summary>
        [System.Serializable]
        public struct PageType
        {
            #region Fields

            public GameObject page;
            public ResourceType type;
            #endregion Fields

            #region Constructors

            public PageType(GameObject page, ResourceType type)
            {
                this.page = page;
                this.type = type;
            }

            #endregion Constructors
        }
        #endregion Types
        #region Fields

        [SerializeField]
        public List<PageType> pagesTypes;

        public UITechItemInfo tectItemInfo;
        public Button close;

        public GameObject Tabs;
        public GameObject Pages;
        public GameObject LockedTech;
        public GameObject EarthLocked;
        public GameObject MarsLocked;
        public GameObject AsteroidLocked;

        /// <summary>
        /// Filled in Start and read by UpdateItems; UpdateItems returns early while items is still
        /// null.
        /// </summary>
        private List<UITechItemTab> tabItems;
        private List<UITechItem> items;
        private GameObject maintabs;
        /// <summary>
        /// Loop counters shared by Start and UpdateItems. Show, SetTabs and Clear declare their own
        /// local i instead.
        /// </summary>
        private int i;
        private int len;
        private int len2;
        #endregion Fields

        #region Methods

        // Use this for initialization
        void Start()
        {
            close.onClick.AddListener(CloseWindow);

            tabItems = new List<UITechItemTab>(Tabs.GetComponentsInChildren<UITechItemTab>(true));
            len = tabItems.Count;

            // Each tab's itemSelected event is routed to Show, so picking a tab switches the page.
            for (i = len - 1; i >= 0; --i)
            {
                var tab = tabItems[i];
                tab.itemSelected += Show;
            }

            items = new List<UITechItem>(Pages.GetComponentsInChildren<UITechItem>(true));
            len = items.Count;

            for (i = len - 1; i >= 0; --i)
            {
                var item = items[i];
                item.itemSelected += OnOpenItem;
            }

            UpdateItems();
        }

        public void Open()
        {
            OpenWindow();
            gameObject.SetActive(true);
            DOVirtual.DelayedCall(0.01f, UpdateItems);
            GameControl.game.soundControl.Play(Sounds.OpenTechTree);
        }

        public override void CloseWindow()
        {
            base.CloseWindow();
            gameObject.SetActive(false);

            if (gameObject.activeSelf)
            {
                DOVirtual.DelayedCall(0.01f, UpdateItems);
            }
        }

        /// <summary>
        /// Each item receives two flags: unlocked if its type is in resourcesAvailable or
        /// rawMaterials, and whether a building of that type exists. A type that appears in
        /// resourcesNew is marked as new.
        /// </summary>
        public void UpdateItems()
        {
            Map map = GameControl.game.map;

            if (this.items == null) { return; }

            len = items.Count;
            for (i = 0; i < len; i++)
            {
                var item = items[i];
                item.Unlocked(map.mapValues.resourcesAvailable.Contains(item.TechType) || map.mapValues.rawMaterials.Contains(item.TechType), map.mapValues.HasBuilding(item.TechType));
                item.SetNew(map.mapValues.resourcesNew.Contains(item.TechType));
            }

            // At tech level 1 the tab set is hidden and the locked panel is shown. Only the locked
            // image for the current planet is active, and Planet.None hides all three.
            if (map.techLevel == 1)
            {
                maintabs.SetActive(false);
                LockedTech.SetActive(true);

                switch (map.planet)
                {
                    case Planet.None:
                        EarthLocked.SetActive(false);
                        MarsLocked.SetActive(false);
                        AsteroidLocked.SetActive(false);
                        break;
                    case Planet.Earth:
                        EarthLocked.SetActive(true);
                        MarsLocked.SetActive(false);
                        AsteroidLocked.SetActive(false);
                        break;

                    case Planet.Mars:
                        EarthLocked.SetActive(false);
                        MarsLocked.SetActive(true);
                        AsteroidLocked.SetActive(false);
                        break;

                    case Planet.Asteroids:
                        EarthLocked.SetActive(false);
                        MarsLocked.SetActive(false);
                        AsteroidLocked.SetActive(true);
                        break;
                }
            }
            else
            {
                maintabs.SetActive(true);
                LockedTech.SetActive(false);
                // Each tab's button, icon and label follow IsUnlocked. A locked tab is not
                // interactable and shows the common locked sprite with a two-line "Locked / Tech
                // Level Low" text.
                if (this.tabItems != null)
                {
                    len = tabItems.Count;
                    for (i = len - 1; i >= 0; --i)
                    {
                        var tab = tabItems[i];
                        bool active = map.mapValues.IsUnlocked(tab.TechType);
                        tab.tabButton.interactable = active;
                        tab.Icon.sprite = active ? GameControl.game.values.resourceIcons.ResolveType(tab.TechType) : GameControl.game.values.commonGraphicAssets.spriteTechLocked;
                        tab.Label.text = active ? meldenex.utils.TypeUtil.GetTypeString(tab.TechType.ToString()) : "Locked\nTech Level Low";
                    }
                }
            }
        }

        /// <summary>
        /// The reference is always stored. Hiding the other children of Tabs and selecting the
        /// first tab happen only when maintabs lies under Tabs.
        /// </summary>
        public void SetTabs(GameObject maintabs)
        {
            this.maintabs = maintabs;
            if (!maintabs.transform.IsChildOf(Tabs.transform))
            {
                return;
            }

            for (int i = Tabs.transform.childCount - 1; i >= 0; --i)
            {
                Tabs.transform.GetChild(i).gameObject.SetActive(false);
            }
            maintabs.SetActive(true);

            SelectFirstTab();
        }

        /// <summary>
        /// Opens the first circuit board page for the current planet. For Planet.None, or any other
        /// value, the pages are left as they are.
        /// </summary>
        public void SelectFirstTab()
        {
            switch (GameControl.game.map.planet)
            {
                case Planet.Earth:
                    Show(ResourceType.BasicCircuitBoard);
                    break;

                case Planet.Mars:
                    Show(ResourceType.PrintedCircuitBoard);
                    break;

                case Planet.Asteroids:
                    Show(ResourceType.GrapheneCircuitBoard);
                    break;
            }
        }

        /// <summary>
        /// Every page is hidden. Because the loop runs backward, the page kept as active is the
        /// lowest-index entry whose type matches. A type with no page leaves all pages hidden. The
        /// refresh is scheduled only while the window is active, but the beep always plays.
        /// </summary>
        public void Show(ResourceType type)
        {
            GameObject active = null;

            for (int i = pagesTypes.Count - 1; i >= 0; --i)
            {
                pagesTypes[i].page.SetActive(false);

                if (type == pagesTypes[i].type)
                {
                    active = pagesTypes[i].page;
                }
            }

            if (active != null)
            {
                active.SetActive(true);
            }

            if (gameObject.activeSelf)
            {
                DOVirtual.DelayedCall(0.01f, UpdateItems);
            }

            GameControl.game.soundControl.Play(Sounds.GenericBeep);
        }

        /// <summary>
        /// Item selection is forwarded to the detail panel, which opens itself in Setup.
        /// </summary>
        private void OnOpenItem(ResourceType type)
        {
            tectItemInfo.Setup(type);
        }

        /// <summary>
        /// Hides every page without selecting another one.
        /// </summary>
        private void Clear()
        {
            for (int i = pagesTypes.Count - 1; i >= 0; --i)
            {
                pagesTypes[i].page.SetActive(false);
            }
        }

        #endregion Methods
    }
}
