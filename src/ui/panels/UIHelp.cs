/*
 * Help window with ten topic toggles, each showing one page. Awake collects the pages into an
 * array and wires each toggle to ShowPage when it turns on; turning a toggle off does nothing.
 * Open works as a toggle, closing the window if it is already active. ShowPage hides every page,
 * enables the chosen one, recalculates the layout, scrolls to the top and plays a beep.
 */
using UnityEngine;
using UnityEngine.UI;
using meldenex.control;
using meldenex.data;

namespace meldenex.ui.panels
{
    public class UIHelp : UIWindow
    {
        public Button Close;
        public ScrollRect HelpScroll;
        public VerticalLayoutGroup VList;
        public Toggle HowToPlay;
        public Toggle Hints;
        public Toggle MainScreen;
        public Toggle Create;
        public Toggle Extractor;
        public Toggle Factory;
        public Toggle Transportation;
        public Toggle Cities;
        public Toggle Warehouse;
        public Toggle Progress;

        public GameObject PageHowToPlay;
        public GameObject PageHints;
        public GameObject PageMainScreen;
        public GameObject PageCreate;
        public GameObject PageExtractor;
        public GameObject PageFactory;
        public GameObject PageTransportation;
        public GameObject PageCities;
        public GameObject PageWarehouse;
        public GameObject PageProgress;

        /// <summary>
        /// Used only by HidePages, which hides every entry, so the order does not matter.
        /// </summary>
        GameObject[] pages;

        /// <summary>
        /// Loop index and page count kept as fields for HidePages.
        /// </summary>
        int pI;
        int pL;

        public void Awake()
        {
            Close.onClick.AddListener(CloseWindow);
            pages = new GameObject[] {PageHowToPlay, PageHints, PageMainScreen, PageCreate, PageExtractor, PageFactory, PageTransportation, PageCities, PageWarehouse, PageProgress,} ;
            pL = pages.Length;
            // Only the turn-on event shows a page, so a toggle switching off does not hide its own
            // page.
            HowToPlay.onValueChanged.AddListener(delegate(bool on){if (on) ShowPage(HelpType.HowToPlay);});
            Hints.onValueChanged.AddListener(delegate(bool on){if (on) ShowPage(HelpType.Hints);});
            MainScreen.onValueChanged.AddListener(delegate(bool on){if (on) ShowPage(HelpType.MainScreen);});
            Create.onValueChanged.AddListener(delegate(bool on){if (on) ShowPage(HelpType.Create);});
            Extractor.onValueChanged.AddListener(delegate(bool on){if (on) ShowPage(HelpType.Extractor);});
            Factory.onValueChanged.AddListener(delegate(bool on){if (on) ShowPage(HelpType.Factory);});
            Transportation.onValueChanged.AddListener(delegate(bool on){if (on) ShowPage(HelpType.Transportation);});
            Cities.onValueChanged.AddListener(delegate(bool on){if (on) ShowPage(HelpType.Cities);});
            Warehouse.onValueChanged.AddListener(delegate(bool on){if (on) ShowPage(HelpType.Warehouse);});
            Progress.onValueChanged.AddListener(delegate(bool on){if (on) ShowPage(HelpType.Progress);});
        }

        public void Open(HelpType type = HelpType.HowToPlay)
        {
            if (!gameObject.activeSelf)
            {
                // The page is chosen from the type argument. The toggles' on states are not
                // changed here.
                ShowPage(type);
                gameObject.SetActive(true);
                OpenWindow();
                GameControl.game.soundControl.Play(Sounds.GenericOpen);
            }
            else
            {
                CloseWindow();
            }
        }

        void ShowPage(HelpType type)
        {
            HidePages();
            // A type with no case leaves every page hidden.
            switch (type)
            {
                case HelpType.HowToPlay:
                    PageHowToPlay.SetActive(true);
                    break;
                case HelpType.Hints:
                    PageHints.SetActive(true);
                    break;
                case HelpType.MainScreen:
                    PageMainScreen.SetActive(true);
                    break;
                case HelpType.Create:
                    PageCreate.SetActive(true);
                    break;
                case HelpType.Extractor:
                    PageExtractor.SetActive(true);
                    break;
                case HelpType.Factory:
                    PageFactory.SetActive(true);
                    break;
                case HelpType.Transportation:
                    PageTransportation.SetActive(true);
                    break;
                case HelpType.Cities:
                    PageCities.SetActive(true);
                    break;
                case HelpType.Warehouse:
                    PageWarehouse.SetActive(true);
                    break;
                case HelpType.Progress:
                    PageProgress.SetActive(true);
                    break;
            }
            // The layout is recalculated before scrolling so the new page's height is used. A
            // value of 1 is the top of the scroll.
            VList.CalculateLayoutInputVertical();
            HelpScroll.verticalNormalizedPosition = 1;
            GameControl.game.soundControl.Play(Sounds.GenericBeep);
        }

        void HidePages()
        {
            pI = pL - 1;
            // Goes from the last page to the first, hiding each one.
            while (pI >= 0)
            {
                pages[pI].SetActive(false);
                pI--;
            }
        }

        public override void CloseWindow()
        {
            base.CloseWindow();
            gameObject.SetActive(false);
        }

    }
}
