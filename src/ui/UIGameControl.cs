/*
 * Acts as the hub of the in-game HUD. It holds references to every panel, popup and button, wires
 * their click handlers and events in Start, and routes the resulting requests to GameControl.game
 * or to other panels. Map selection arrives through UpdateTile, which picks the building panel for
 * the tile and stores it in _currentBuilding. The periodic TickUpdate then refreshes the currency
 * readouts, that panel and at most one large overlay panel. Building, warehouse slot and train
 * deletions each pass through a confirmation dialog before anything is removed.
 */
using UnityEngine;
using meldenex.control;
using meldenex.data;
using meldenex.data.location;
using meldenex.industry;
using meldenex.industry.transport;
using meldenex.ui.components;
using meldenex.ui.overlays;
using meldenex.ui.panels;
using meldenex.utils;

namespace meldenex.ui
{
    public class UIGameControl : MonoBehaviour
    {
        public GameObject TopPanel;
        public GameObject SideBar;

        public GameObject TasksControl;

        public GameObject FullScreenBG;

        /// <summary>
        /// Container of the per-building control panels; UpdateTile chooses which one is shown, and
        /// the ticking ones are stored in _currentBuilding.
        /// </summary>
        public UIBuildingControls controls;
        public TMPro.TextMeshProUGUI money;
        public UnityEngine.UI.Button buyGold;
        public TMPro.TextMeshProUGUI colas;
        public UnityEngine.UI.Button buyCola;
        public UnityEngine.UI.Button Keys;
        public TMPro.TextMeshProUGUI KeysAmount;
        public UIConfirm keyInfo;
        public GameObject sideButtons;
        public UnityEngine.UI.Button openCards;
        public GameObject freeCard;
        public UnityEngine.UI.Button starterPack;
        public UnityEngine.UI.Button starterPackSpecial;
        public TMPro.TextMeshProUGUI starterPackSpecialCountDown;
        public UITVBoost tvBoost;
        public UnityEngine.UI.Button openSpaceMap;
        public UnityEngine.UI.Button openMassDelete;
        public UnityEngine.UI.Button openSpecial;
        public UnityEngine.UI.Image prestigeAvailable;
        public UnityEngine.UI.Button openTimeMachine;
        public UnityEngine.UI.Button openControl;
        public UnityEngine.UI.Button openShop;
        public UnityEngine.UI.Button openOptions;
        public UnityEngine.UI.Button openHelp;
        public UnityEngine.UI.Button openTech;
        public UIAgreement agreement;
        public UIAlert alert;
        public UIMassDelete massDelete;
        public UICreateBuildingPanel createBuilding;
        public UIConfirm deleteConfirm;
        public UIConfirm deleteSlotConfirm;
        public UIConfirm deleteTrain;
        public UITasks tasks;
        public UICityReward cityReward;
        public UIZeppelinReward zeppelinReward;
        public UITaskOverlays taskOverlays;
        public UIChangeResourceHelp changeResourceHelp;
        public UIConfirm notEnoughCola;
        public UITechReward techReward;
        public UITechReward techLevelUp;
        public UITVPanel tvPanel;
        public UIBuyAmount buyAmount;
        public UIWelcomeScreen welcome;
        public UISpaceMap spaceMap;
        public UISpecialTech specialTech;
        public UITimeTravel timeTravel;
        public UIResume resume;
        public UITimeMachine timeMachine;
        public UICards cards;
        public UICardsBuilding cardsSelect;
        public UITechTree techTree;
        public UIStore store;
        public UIOptions options;
        public UIHelp help;
        public UISelected selected;
        public UIChangeResource changeResource;
        public UIBuildingList buildingList;
        public UIDailyReward dailyReward;
        public UISuccesfulPurchase succesfulPurchase;
        public UIKey keyReward;
        public UIRateUS rateUs;
        public UIBottomIconAnimations bottomIconAnimations;

        public GameObject TechNotice;
        public TMPro.TextMeshProUGUI TechNoticeNum;

        public GameObject SpecialCashContainer;
        public TMPro.TextMeshProUGUI SpecialCash;
        public GameObject NoSpecialCash;
        public UnityEngine.UI.Button NoSpecialCashButton;
        public UIConfirm NoSpecialCashInfo;

        /// <summary>
        /// Last count shown by UpdateNewTech; Start sets it to -1 so the first call with any count
        /// of zero or more updates the badge.
        /// </summary>
        private int newTech;

        /// <summary>
        /// Tile last passed to UpdateTile; null when nothing on the map is selected.
        /// </summary>
        private Tile _currentTile;
        /// <summary>
        /// Panel of the selected building or train that TickUpdate refreshes on each tick; null
        /// when the selection has no ticking panel, such as tracks, unlock buildings or an empty
        /// tile.
        /// </summary>
        private ITickable _currentBuilding;

        /// <summary>
        /// Text color for the special cash readout when the balance is exactly zero.
        /// </summary>
        private Color noSpecialCash = new Color(0.85f, 0.2f, 0.2f);
        /// <summary>
        /// Special cash value last written to the readout, so the text is only reformatted when the
        /// balance changes; -1 forces the first refresh.
        /// </summary>
        private double specialCashOld;


        private void Start()
        {
            // The resource picker's choice comes back here after OnBuildingCreate opened the
            // picker for a factory or warehouse.
            createBuilding.resourceSelected += OnResourceSelected;
            deleteConfirm.confirmed += OnDeleteConfirm;
            deleteSlotConfirm.confirmed += OnDeleteSlotConfirm;
            deleteTrain.confirmed += OnDeleteTrain;

            controls.buildingTypeSelected += OnBuildingCreate;
            controls.factoryEvent += OnFactoryEvent;
            controls.extractorEvent += OnExtractorEvent;
            controls.station.trainSelected += OnTrainEvent;
            notEnoughCola.confirmed += OnBuyCola;

            // Sentinels below any non-negative value, so the first UpdateNewTech and TickUpdate
            // calls always write their texts.
            newTech = -1;
            specialCashOld = -1;

            buyGold.onClick.AddListener(() =>
            {
                OpenStore(ShopPage.Coins);
            });

            starterPack.onClick.AddListener(() =>
            {
                OpenStore(ShopPage.Packs);
            });

            starterPackSpecial.onClick.AddListener(() =>
            {
                OpenStore(ShopPage.Packs);
            });

            // The special offer button stays hidden until ShowOffer swaps it in.
            starterPackSpecial.gameObject.SetActive(false);

            buyCola.onClick.AddListener(() =>
            {
                OpenStore(ShopPage.Cola);
            });

            openCards.onClick.AddListener(cards.Open);
            tvBoost.OpenTV.onClick.AddListener(tvPanel.Open);
            tasks.ToggleTasks.onClick.AddListener(tasks.Toggle);
            openSpecial.onClick.AddListener(specialTech.Open);
            openSpaceMap.onClick.AddListener(spaceMap.Open);
            openMassDelete.onClick.AddListener(massDelete.Open);
            openTimeMachine.onClick.AddListener(timeMachine.Open);
            openShop.onClick.AddListener(() =>
            {
                OpenStore();
            });
            openControl.onClick.AddListener(buildingList.Open);
            openTech.onClick.AddListener(techTree.Open);
            openOptions.onClick.AddListener(options.Open);
            openHelp.onClick.AddListener(() =>
            {
                help.Open(HelpType.HowToPlay);
            });
            Keys.onClick.AddListener(OpenKeyInfo);
            NoSpecialCashButton.onClick.AddListener(OpenNoSpecialCashButton);

            // Delete requests from the train route panel open the train deletion confirmation.
            controls.train.routeEvent += OnTrainRouteEvent;
            // Nothing is selected at start, so the selection panel stays hidden until UpdateTile
            // shows it.
            selected.gameObject.SetActive(false);

            // The full-screen background is shown only when running as a WebGL build.
            FullScreenBG.SetActive(Application.platform == RuntimePlatform.WebGLPlayer);
        }

        /// <summary>
        /// Replaces the normal starter pack button with the special offer button and shows the
        /// store's starter pack panel; the countdown is blanked here and filled by TickUpdate while
        /// the offer runs.
        /// </summary>
        public void ShowOffer()
        {
            starterPack.gameObject.SetActive(false);
            starterPackSpecial.gameObject.SetActive(true);
            starterPackSpecialCountDown.text = string.Empty;
            store.starterPackPanel.SetActive(true);
        }

        /// <summary>
        /// Reverses ShowOffer, restoring the normal starter pack button and hiding the store's
        /// starter pack panel.
        /// </summary>
        public void StopOffer()
        {
            starterPack.gameObject.SetActive(true);
            starterPackSpecial.gameObject.SetActive(false);
            starterPackSpecialCountDown.text = string.Empty;
            store.starterPackPanel.SetActive(false);
        }

        private void OpenKeyInfo()
        {
            // The text is rebuilt on every open from Metropolis.KeyLevel1 and KeyLevel2, so it
            // follows any change to those thresholds.
            keyInfo.title.text = "From each City you get +1 Key when completing the first " + Metropolis.KeyLevel1 + " City Quests and +1 Key at " + Metropolis.KeyLevel2 + " City Quests!";
            keyInfo.OpenWindow();
        }

        private void OpenNoSpecialCashButton()
        {
            NoSpecialCashInfo.OpenWindow();
            GameControl.game.soundControl.Play(Sounds.GenericOpen);
        }

        public void PlayResumed(double seconds, double amount)
        {
            resume.Open(seconds, amount);
        }

        /// <summary>
        /// Both ShowAlert overloads play the rejection sound along with the message.
        /// </summary>
        public void ShowAlert(string message)
        {
            alert.Open(message);
            GameControl.game.soundControl.Play(Sounds.GenericNo);
        }

        public void ShowAlert(Sprite icon, string message)
        {
            alert.Open(icon, message);
            GameControl.game.soundControl.Play(Sounds.GenericNo);
        }

        /// <summary>
        /// The booster sound plays on both show and hide. When showing, the booster is ticked at
        /// once so its values appear without waiting for the next TickUpdate.
        /// </summary>
        public void ShowBoost(bool show)
        {
            tvBoost.Show(show);
            if (show)
            {
                tvBoost.TickUpdate();
            }
            GameControl.game.soundControl.Play(Sounds.AdBooster);
        }

        /// <summary>
        /// Opens the store on the given page, or DailyX when none is given, and clears the map
        /// selection through GameControl.game.SelectNone.
        /// </summary>
        public void OpenStore(ShopPage page = ShopPage.DailyX)
        {
            store.Open(page);
            GameControl.game.soundControl.Play(Sounds.OpenShop);
            GameControl.game.SelectNone();
        }

        public void UpdateNewTech(int count)
        {
            // The badge is rewritten only when the count changes; a count of 0 hides the badge,
            // but its text is still updated.
            if (count != newTech)
            {
                TechNotice.SetActive(count > 0);
                TechNoticeNum.text = count.ToString();
                newTech = count;
            }
        }
        public void UpdateSpecialStore()
        {
            // Special tech counts as available once this session's cash has reached the last
            // special limit. For example, cashSession 5,000 with lastSpecialLimit 5,000 qualifies.
            bool techAvailable = GameControl.game.map.cashSession >= GameControl.game.map.lastSpecialLimit;
            prestigeAvailable.gameObject.SetActive(techAvailable);
            // This check runs before the button's SetActive below, so the attention animation only
            // plays when the button goes from hidden to shown because tech became available.
            if (!openSpecial.gameObject.activeSelf && techAvailable)
                GameControl.game.uiGame.bottomIconAnimations.AnimateIcon(UIBottomIconAnimations.BottomIconsState.SpecialTech, 2, 0);
            // The button also stays visible while unspent tech points remain, even when the cash
            // limit isn't reached.
            openSpecial.gameObject.SetActive(techAvailable || GameControl.game.map.techPoints > 0);
            // After one second of unscaled time, the parent layout is marked for rebuild so the
            // button row re-arranges around the button's new visibility.
            DG.Tweening.DOVirtual.DelayedCall(1f, () => { UnityEngine.UI.LayoutRebuilder.MarkLayoutForRebuild(openSpecial.transform.parent as RectTransform);}, true);
        }

        /// <summary>
        /// Refreshes the top bar on every call and delegates to whichever panels are currently
        /// visible.
        /// </summary>
        public void TickUpdate()
        {
            money.text = Formater.FormatNumber(GameControl.game.map.cash);
            // The special cash readout is maintained only while its container is shown, and is
            // reformatted only when the value has changed since the last write.
            if (SpecialCashContainer.activeSelf)
            {
                if (GameControl.game.map.specialCash != specialCashOld)
                {
                    specialCashOld = GameControl.game.map.specialCash;
                    SpecialCash.text = Formater.FormatNumber(specialCashOld);
                    // A balance of exactly zero turns the text red; any other value shows white.
                    SpecialCash.color = specialCashOld == 0 ? noSpecialCash : Color.white;
                }
            }
            colas.text = GameControl.game.gameData.cola.ToString();
            // Only one selection panel ticks: the building or train panel in _currentBuilding
            // comes first, otherwise the create panel, otherwise a visible train panel that wasn't
            // made current.
            if (_currentBuilding != null)
            {
                _currentBuilding.TickUpdate();
            }
            else if (controls.create.visible)
            {
                controls.create.TickUpdate();
            }
            else if (controls.train.visible)
            {
                controls.train.TickUpdate();
            }

            // Of the large overlay panels, only the first visible one in this order ticks. For
            // example, an open building list is not refreshed while the create-building picker is
            // also open.
            if (createBuilding.visible)
                createBuilding.TickUpdate();
            else if (buildingList.visible)
                buildingList.TickUpdate();
            else if (specialTech.visible)
                specialTech.TickUpdate();
            else if (store.visible)
                store.TickUpdate();

            // The booster and TV panels tick on their own, whatever else is open.
            if (tvBoost.visible)
            {
                tvBoost.TickUpdate();
            }

            if (tvPanel.visible)
            {
                tvPanel.TickUpdate();
            }

            // Keeps the special offer countdown current while the offer runs; StopOffer clears it.
            if (GameControl.game.gameData.offerRunning)
            {
                starterPackSpecialCountDown.text = GameControl.game.gameData.RemainingOffer();
            }
        }

        /// <summary>
        /// Applies a new map selection. A null tile clears it, and a tile in an unexplored area
        /// only offers its unlock building. A built tile shows that building's panel, and an empty
        /// tile shows the create controls.
        /// </summary>
        public void UpdateTile(Tile tile)
        {
            _currentTile = tile;
            // Any call hides the no-special-cash notice.
            if (NoSpecialCash.activeSelf)
                NoSpecialCash.SetActive(false);
            if (_currentTile != null)
            {
                // In unexplored areas, only an unlock building can be selected; any other tile
                // hides the selection and the controls. The early return skips the explored-tile
                // handling below.
                if (!_currentTile.area.explored)
                {
                    _currentBuilding = null;
                    if (_currentTile.hasBuilding && _currentTile.building is UnlockBuilding)
                    {
                        selected.UpdateTile(tile);
                        controls.ShowType(_currentTile.building.type);
                        controls.unlock.Setup(_currentTile.building as UnlockBuilding);
                    }
                    else
                    {
                        selected.gameObject.SetActive(false);
                        controls.ShowNone();
                    }
                    return;
                }

                selected.UpdateTile(tile);
                if (_currentTile.hasBuilding)
                {
                    controls.ShowType(_currentTile.building.type);
                    // Each panel that needs periodic refresh becomes _currentBuilding and is
                    // ticked once right away, so it shows current values before the next
                    // TickUpdate.
                    switch (_currentTile.building.type)
                    {
                        case BuildingType.Extractor:
                            _currentBuilding = controls.extractor;
                            controls.extractor.Name.text = _currentTile.building.name;
                            controls.extractor.Setup(_currentTile.building as ExtractorBuilding);
                            _currentBuilding.TickUpdate();
                            break;
                        case BuildingType.Factory:
                            _currentBuilding = controls.factory;
                            controls.factory.Name.text = _currentTile.building.name;
                            controls.factory.Setup(_currentTile.building as FactoryBuilding);
                            _currentBuilding.TickUpdate();
                            break;
                        case BuildingType.Station:
                            _currentBuilding = controls.station;
                            controls.station.Name.text = _currentTile.building.name;
                            controls.station.Setup(_currentTile.building as TrainStation);
                            _currentBuilding.TickUpdate();
                            break;
                        // Tracks have no panel; selecting them animates the destroy icon in the
                        // bottom bar instead.
                        case BuildingType.Tracks:
                            _currentBuilding = null;
                            controls.ShowNone();
                            GameControl.game.uiGame.bottomIconAnimations.AnimateIcon(UIBottomIconAnimations.BottomIconsState.Destroy, 1, 6f);
                            break;
                        case BuildingType.Metropolis:
                            _currentBuilding = controls.metropolis;
                            controls.metropolis.Setup(_currentTile.building as Metropolis);
                            _currentBuilding.TickUpdate();
                            break;
                        // Unlock buildings get a panel that TickUpdate doesn't refresh, so
                        // _currentBuilding stays null.
                        case BuildingType.Unlock:
                            _currentBuilding = null;
                            controls.unlock.Setup(_currentTile.building as UnlockBuilding);
                            break;
                        case BuildingType.LaunchPad:
                            _currentBuilding = controls.launchPad;
                            controls.launchPad.Setup(_currentTile.building as LaunchPad);
                            controls.launchPad.TickUpdate();
                            break;
                        case BuildingType.Fabricator:
                            _currentBuilding = controls.fabricator;
                            controls.fabricator.Setup(_currentTile.building as Fabricator);
                            _currentBuilding.TickUpdate();
                            break;
                        case BuildingType.Warehouse:
                            _currentBuilding = controls.warehouse;
                            controls.warehouse.Name.text = _currentTile.building.name;
                            controls.warehouse.Setup(_currentTile.building as Warehouse);
                            _currentBuilding.TickUpdate();
                            break;
                    }
                }
                else
                {
                    _currentBuilding = null;
                    controls.ShowCreate();
                    // On an empty tile, the create controls show the icon of the tile's resource
                    // type on the extractor option.
                    controls.create.ExtractorIcon.sprite = GameControl.game.values.resourceIcons.ResolveType(tile.resourceType);
                }
            }
            else if (controls.train.visible)
            {
                controls.train.train.UpdateValues();
            }
            else
            {
                _currentBuilding = null;
                selected.gameObject.SetActive(false);
                controls.ShowNone();
            }
        }

        /// <summary>
        /// Only closes the train panel; other panels are left as they are.
        /// </summary>
        public void ClearTile()
        {
            if (controls.train.visible)
            {
                controls.train.CloseWindow();
            }
        }

        /// <summary>
        /// Extractors, stations, tracks and space frames are placed directly with no resource.
        /// Factories and warehouses first open the resource picker, whose choice returns through
        /// OnResourceSelected. Other types are ignored.
        /// </summary>
        private void OnBuildingCreate(BuildingType type)
        {
            switch (type)
            {
                case BuildingType.Extractor:
                    GameControl.game.Create(BuildingType.Extractor, ResourceType.NULL);
                    break;
                case BuildingType.Factory:
                    createBuilding.Open(BuildingType.Factory);
                    GameControl.game.soundControl.Play(Sounds.GenericOpen);
                    break;
                case BuildingType.Warehouse:
                    createBuilding.Open(BuildingType.Warehouse);
                    GameControl.game.soundControl.Play(Sounds.GenericOpen);
                    break;
                case BuildingType.Station:
                case BuildingType.Tracks:
                case BuildingType.SpaceFrame:
                    GameControl.game.Create(type, ResourceType.NULL);
                    break;
            }
        }

        /// <summary>
        /// Create deselects the map and asks the game for a train at the current station. If one is
        /// returned, it is registered with the station, its panel is opened and it is added to the
        /// map; a null result leaves everything unchanged.
        /// </summary>
        private void OnTrainEvent(UITrainControl trainControl, TrainEventType type)
        {
            switch (type)
            {
                case TrainEventType.Create:
                    GameControl.game.SelectNone();
                    Train new_train = GameControl.game.CreateTrain(controls.station.trainStation);
                    if (new_train != null)
                    {
                        controls.station.AddTrain(new_train);
                        controls.ShowTrain(new_train);
                        GameControl.game.AddMapTrain(new_train);
                    }
                    break;
                case TrainEventType.Update:
                    GameControl.game.UpdateTrain(trainControl.train);
                    break;
                case TrainEventType.Edit:
                    SelectTrain(trainControl.train);
                    break;
            }
        }

        /// <summary>
        /// Making the train panel _currentBuilding lets TickUpdate refresh it through its first
        /// branch; it is ticked once here for immediate values.
        /// </summary>
        public void SelectTrain(Train train)
        {
            GameControl.game.SelectNone();
            controls.ShowTrain(train);
            _currentBuilding = controls.train;
            _currentBuilding.TickUpdate();
            GameControl.game.soundControl.Play(Sounds.EditTrain);
        }

        private void OnFactoryEvent(BuildingEventType type)
        {
            ProcessBuildingEvent(type, controls.factory.buildingData);
        }

        private void OnExtractorEvent(BuildingEventType type)
        {
            ProcessBuildingEvent(type, controls.extractor.buildingData);
        }

        /// <summary>
        /// Shared by the factory and extractor panels, each of which passes its own buildingData.
        /// </summary>
        private void ProcessBuildingEvent(BuildingEventType type, Building building)
        {
            switch (type)
            {
                case BuildingEventType.UpdateBuilding:
                    GameControl.game.UpdateBuilding(building);
                    break;
                case BuildingEventType.UpdateMode:
                    // The new mode is read from the panel currently held in _currentBuilding, so
                    // the event has to come from the panel that is currently selected.
                    GameControl.game.UpdateBuildingMode(building as ExtractorBuilding, (_currentBuilding as IUIBuilding).mode);
                    break;
                // Slot equipment changes need no action here.
                case BuildingEventType.ChangeSlotEquipment:
                    break;
                // A manual production tap on the building, played with the tap sound.
                case BuildingEventType.Produce:
                    (building as ExtractorBuilding).Produce();
                    GameControl.game.soundControl.Play(Sounds.TapBoost);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Asks whether to buy cola; confirming the notEnoughCola dialog leads to OnBuyCola, which
        /// opens the cola store page.
        /// </summary>
        public void OnNotEnoughCola()
        {
            notEnoughCola.OpenWindow();
        }

        public void OnBuyCola()
        {
            OpenStore(ShopPage.Cola);
        }

        public void OpenDeleteConfirm()
        {
            deleteConfirm.OpenWindow();
        }

        /// <summary>
        /// The panel is cleared before the game deletes the building, so it drops its building
        /// reference first (UILaunchPad.Clear, for instance, nulls its pad). The tile is then
        /// empty, so the create controls are shown.
        /// </summary>
        private void OnDeleteConfirm()
        {
            if (_currentBuilding != null && _currentBuilding is IUIBuilding)
                (_currentBuilding as IUIBuilding).Clear();
            deleteConfirm.gameObject.SetActive(false);
            GameControl.game.DeleteBuilding();
            controls.ShowCreate();
        }

        public void OpenDeleteSlotConfirm()
        {
            deleteSlotConfirm.OpenWindow();
        }

        private void OnDeleteSlotConfirm()
        {
            // Slot deletion applies only when the selected panel is a warehouse panel; otherwise
            // the dialog just closes.
            if (_currentBuilding != null && _currentBuilding is UIWarehouse)
                (_currentBuilding as UIWarehouse).DeleteSlot();
            deleteSlotConfirm.gameObject.SetActive(false);
        }

        /// <summary>
        /// The resource's tech entry decides the building: crafted resources get a Factory, and all
        /// others get an Extractor.
        /// </summary>
        private void OnResourceSelected(ResourceType type)
        {
            if (GameControl.game.map.mapValues.techValues.resources[type].crafted)
            {
                GameControl.game.Create(BuildingType.Factory, type);
            }
            else
            {
                GameControl.game.Create(BuildingType.Extractor, type);
            }
        }

        /// <summary>
        /// Removes the train from the game first, then from its station's list when it has a
        /// station, then closes the dialog and the train panel.
        /// </summary>
        private void OnDeleteTrain()
        {
            Train train = controls.train.train;
            GameControl.game.RemoveTrain(train);
            if (train.station != null)
            {
                train.station.RemoveStationTrain(train);
            }
            deleteTrain.gameObject.SetActive(false);
            controls.train.CloseWindow();
        }

        /// <summary>
        /// Only Delete route events are handled: they open the confirmation, and OnDeleteTrain does
        /// the removal.
        /// </summary>
        private void OnTrainRouteEvent(TrainEventType type)
        {
            switch (type)
            {
                case TrainEventType.Delete:
                    deleteTrain.OpenWindow();
                    GameControl.game.soundControl.Play(Sounds.GenericOpen);
                    break;
            }
        }
    }
}
