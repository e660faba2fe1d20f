/*
 * Edits a single train's route and cargo stops. Open copies the train's route into a local list,
 * places a hex marker over the map for every map station, binds the stop rows and builds one
 * recyclable list item per transfer. Hex clicks and drag reordering change only the local route;
 * CreatePath then pushes it to the train, checks each leg with map.FindPath and marks the first
 * stop it cannot reach. TickUpdate refreshes storage, upgrade cost and cargo rows, and rebuilds
 * cargo stops while the train reports stopsUpdated. Hex markers and list items are pooled and
 * reused, and CloseWindow returns them all to their pools.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using meldenex.ui.building;
using meldenex.control;
using meldenex.data;
using meldenex.industry;
using meldenex.industry.transfer;
using meldenex.industry.transport;
using meldenex.map;
using meldenex.ui.components;
using meldenex.utils;
using RecyclableListView;

namespace meldenex.ui.panels
{
    public class UITrain : UIVisible, ITickable, IListItemPool
    {
        /// <summary>
        /// Raised towards an outside listener; in this class only OnDelete raises it, with
        /// TrainEventType.Delete.
        /// </summary>
        public delegate void RouteEvent(TrainEventType type);

        public static string TargetFull = "Target storage is Full!";
        public static string TargetAlmostFull = "Target storage is almost Full!";
        public static string NoMaterialsAvailable = "No materials available in storage!";
        public static string DisabledStop = "Cargo stop dissabled!";
        public static string TrainFull = "Train storage is full!";
        public static string TrainAlmostFull = "Train storage is almost full!";
        public static string OK = "OK!";
        public static string ERROR = "ERROR!";

        /// <summary>
        /// Pre-placed station rows, one for each route position; UpdateStops indexes this list by
        /// route position, so the route must not be longer than the list.
        /// </summary>
        [SerializeField]
        public List<UITrainStop> TrainStationItems;

        public Button buttonCards;

        public GameObject CellTrackTemplate;

        public GameObject StopHexTemplate;
        public GameObject CargoHexTemplate;

        public meldenex.map.moving.TrainLine trainLine;

        public UnityEngine.UI.Extensions.ReorderableList StationsList;
        /// <summary>
        /// Shows one row per entry in train.transfers, getting its rows from this class through
        /// IListItemPool.
        /// </summary>
        public RecyclableList RList;

        public UITrain.RouteEvent routeEvent;
        [HideInInspector]
        public Train train;

        public RectTransform StationsPanel;
        public RectTransform AdvancedPanel;

        public RectTransform mapUI;
        public Button toggleStations;

        public TMPro.TextMeshProUGUI Name;

        public TMPro.TextMeshProUGUI Stations;

        public Button View;

        public Button closeStations;

        public UIResourceStorage storage;
        public TMPro.TextMeshProUGUI labelUpdateCost;
        public TMPro.TextMeshProUGUI labelStorageGain;
        public Button buttonUpdateTrain;

        public Button toggleAdvanced;

        public Toggle AutoAdd;
        public Button deleteTrain;

        public Button toggleOn;
        public Button toggleOff;
        public Button closeAdvanced;

        /// <summary>
        /// Looks up a station's map hex; filled by UpdateStationHexTiles and indexed by every
        /// station in the route.
        /// </summary>
        private Dictionary<TrainStation, UITrainStopHex> _hexStations;
        /// <summary>
        /// The same hexes in creation order, used for the per-tick label pass and for returning
        /// them to the pool.
        /// </summary>
        private List<UITrainStopHex> _hexStationList;

        /// <summary>
        /// One hex per building, so a building that is the source or target of several transfers
        /// shares a single hex.
        /// </summary>
        private Dictionary<Building, UITrainCargoHex> _hexCargoStop;
        private List<UITrainCargoHex> _hexCargoStopList;
        private List<UICargoStop> _poolCargoStop;
        private List<UITrainStopHex> _poolStopsHex;
        private List<UITrainCargoHex> _poolCargoStopHex;
        private GameObject _poolStorage;
        /// <summary>
        /// Working copy of the route; edits change only this list until CreatePath hands it to the
        /// train.
        /// </summary>
        private List<TrainStation> route;

        private void Awake()
        {
            this._hexStations = new Dictionary<TrainStation, UITrainStopHex>();
            this._hexStationList = new List<UITrainStopHex>();
            this._hexCargoStop = new Dictionary<Building, UITrainCargoHex>();
            this._hexCargoStopList = new List<UITrainCargoHex>();
            this._poolCargoStop = new List<UICargoStop>();
            this._poolStopsHex = new List<UITrainStopHex>();
            this._poolCargoStopHex = new List<UITrainCargoHex>();
            // Kept inactive, so pooled station rows moved under it are hidden without being
            // destroyed.
            this._poolStorage = new GameObject("PoolStorage");
            this._poolStorage.transform.SetParent(base.transform, false);
            this._poolStorage.SetActive(false);

            this.View.onClick.AddListener(delegate ()
            {
                // Centres the camera on the tile the train is currently on.
                this.FocusOnCoords(this.train.currenTile.coords);
            });
            this.buttonUpdateTrain.onClick.AddListener(this.OnUpdate);

            this.route = new List<TrainStation>();
            this.buttonCards.onClick.AddListener(delegate () {
                GameControl.game.OpenCards(this.train);
            });

            this.deleteTrain.onClick.AddListener(this.OnDelete);

            this.toggleStations.onClick.AddListener(this.OnShowStations);
            this.toggleAdvanced.onClick.AddListener(this.OnShowAdvanced);

            this.toggleOn.onClick.AddListener(this.OnToggleOn);
            this.toggleOff.onClick.AddListener(this.OnToggleOff);
            this.closeStations.onClick.AddListener(this.OnCloseStations);
            this.closeAdvanced.onClick.AddListener(this.OnCloseAdvanced);

            // Both side panels start at x 0, the closed position that the close tweens return to;
            // the open tweens slide them to 256.
            this.StationsPanel.anchoredPosition = new Vector2(0, this.StationsPanel.anchoredPosition.y);
            this.AdvancedPanel.anchoredPosition = new Vector2(0, this.AdvancedPanel.anchoredPosition.y);

            this.AutoAdd.onValueChanged.AddListener(this.OnToggleAuto);

            // RList calls OnItemLoaded whenever a row is bound to a transfer index.
            this.RList.onItemLoaded += this.OnItemLoaded;

            this.StationsList.OnElementDropped.AddListener(this.OnStationReorder);

            // init pool
            for (int i = this.TrainStationItems.Count - 1; i >= 0; i--)
            {
                // Subscribed once here; the rows are reused across trains, so subscribing again on
                // Open would add duplicate handlers.
                this.TrainStationItems[i].stopSelected += this.OnTrainStationEvent;
                this.TrainStationItems[i].transform.SetParent(this._poolStorage.transform, false);
            }


        }


        /// <summary>
        /// The order matters: UpdateStops reads _hexStations for each route station, so the hexes
        /// must exist first, and TickUpdate needs the train already set.
        /// </summary>
        public void Open(Train train)
        {

            this.OpenWindow();
            this.train = train;
            this.Name.text = train.name;
            // A copy, so edits that fail the path check leave train.route as it was.
            this.route = new List<TrainStation>(train.route);
            this.AutoAdd.isOn = train.autoStops;
            this.UpdateStationHexTiles();
            this.UpdateStops();

            this.TickUpdate();
        }

        public UITrainStopHex GetTrainStopHex(TrainStation station)
        {
            // The dictionary indexer throws KeyNotFoundException for a station that has no hex in
            // this panel.
            return this._hexStations[station];
        }

        private void FocusOnCoords(data.location.Coords coords)
        {
            // Converts the row and column on the hex grid to a world position for the camera.
            GameControl.game.touchCamera.MoveCameraTo(HexMap.GetPosition(coords.row, coords.col), false);
            GameControl.game.soundControl.Play(Sounds.GoTo);
        }

        private void OnUpdate()
        {
            GameControl.game.UpdateTrain(this.train);
            // Refreshes cost, storage gain and button state at once after the upgrade.
            this.TickUpdate();
        }


        public override void CloseWindow()
        {
            base.CloseWindow();
            // Returns markers and rows to their pools before the panel is hidden.
            this.Clear();
            base.gameObject.SetActive(false);
        }

        public void TickUpdate()
        {

            this.storage.SetStorage(this.train.weight, this.train.weightLimit);

            this.labelUpdateCost.text = Formater.FormatNumber(this.train.updateCost, true);
            // Gain is the limit at the level reached after buying, minus the current base limit;
            // for example a limit of 150 at that level against a base of 100 shows "+50".
            this.labelStorageGain.text = "+" + Formater.FormatNumber(GameControl.game.values.GetTrainLimit(this.train.level + GameControl.game.GetBuyAmount(this.train.level)) - this.train.baseWeightLimit, true);

            // The upgrade can be bought only when cash covers updateCost.
            this.buttonUpdateTrain.interactable = (this.train.updateCost <= GameControl.game.map.cash);


            // Cargo stops are rebuilt on every tick while the train keeps this flag set; this
            // method does not clear it.
            if (this.train.stopsUpdated)
            {
                this.UpdateCargoStop();
            }

            // update cargo stops
            if (RList.itemsList != null)
            {
                for (int i = RList.itemsList.Count - 1; i >= 0; i--)
                {
                    (RList.itemsList[i] as UICargoStop).TickUpdate();
                }
            }
        }

        /// <summary>
        /// Binds one row per route position and labels each station's hex with its 1-based
        /// position, then parks any spare rows. A second pass sets the Create or Change button on
        /// every map hex depending on whether the station is in the route and whether the route has
        /// reached its 5-stop limit.
        /// </summary>
        private void UpdateStops()
        {
            int i;
            int len = this.route.Count;
            for (i = 0; i < len; i++)
            {
                this.TrainStationItems[i].Setup(this.route[i]);
                // The first and last stops get Delete and the middle ones get Change; for a route
                // A, B, C this gives A "1" Delete, B "2" Change, C "3" Delete, and a one-stop
                // route gets Delete.
                this._hexStations[this.route[i]].UpdateButtons((i + 1) + string.Empty, (i > 0 && i < len - 1) ? TrainEventType.Change : TrainEventType.Delete);
                // Rows are placed into the reorderable list in route order, so drag indices match
                // route indices.
                this.TrainStationItems[i].transform.SetParent(this.StationsList.ContentLayout.transform, false);
                this.TrainStationItems[i].transform.SetSiblingIndex(i);
            }

            // Clear unused
            if (len < this.TrainStationItems.Count)
            {
                for (i = len; i < TrainStationItems.Count; i++)
                {
                    this.TrainStationItems[i].Clear();
                    this.TrainStationItems[i].transform.SetParent(this._poolStorage.transform, false);
                }
            }


            // The route is shown against a limit of 5 stops, which is also the threshold used for
            // the full check below.
            this.Stations.text = "Stations " + this.route.Count + " / 5";
            // Update hex stations
            bool full = len >= 5;
            int hexLen = this._hexStationList.Count;
            for (i = 0; i < hexLen; i++)
            {
                bool contains = this.route.Contains(_hexStationList[i].station);
                if (full)
                {
                    // With the route full, stations outside it get a blank label and Change, while
                    // the stations in it keep the labels from the first loop.
                    if (!contains) this._hexStationList[i].UpdateButtons(string.Empty, TrainEventType.Change);
                }
                else if (contains)
                {
                    if (len > 1)
                    {
                        // A station may occur several times, so the label uses its last position
                        // in the route.
                        var index = this.route.LastIndexOf(_hexStationList[i].station);

                        // The final stop keeps its Delete button; any other stop in the route gets
                        // Create so it can be appended again. For A, B, C, A is relabelled "1"
                        // with Create and C stays "3" with Delete.
                        if (index != (len - 1))
                        {
                            this._hexStationList[i].UpdateButtons((index + 1) + string.Empty, TrainEventType.Create);
                        }
                    }
                    else
                    {
                        // A route of one stop shows that station with a blank label and Change in
                        // place of "1" and Delete.
                        this._hexStationList[i].UpdateButtons(string.Empty, TrainEventType.Change);
                    }
                }
                else
                {
                    // Stations outside the route get Create while there is room.
                    this._hexStationList[i].UpdateButtons(string.Empty, TrainEventType.Create);

                }
            }

            // Show train line
            this.trainLine.Show(this.train);
            // Rebuilds the cargo hexes and rows for the route just drawn.
            this.UpdateCargoStop();
        }



        private void UpdateCargoStop()
        {
            this.UpdateCargoStopHexTiles();
            this.ClearTrackStops();
            // Recreates the list with one row per transfer, taking rows from CreateItem.
            this.RList.Create(this.train.transfers.Count, this);

            // Marks the list's layout for rebuild so its size reflects the new row count.
            LayoutRebuilder.MarkLayoutForRebuild(this.RList.transform as RectTransform);
        }

        public void Clear()
        {
            this.trainLine.Clear();
            this.ClearStations();
            this.ClearTrackStops();
            this.ClearCargoStopHex();
        }

        public void ClearTrackStops()
        {
            this.RList.Clear();
        }

        private void OnCargoHexEvent(TrainEventType type, TrainCargo cargo)
        {
        }

        /// <summary>
        /// Only ViewStation is handled; other event types from the rows are ignored.
        /// </summary>
        private void OnTrainStationEvent(TrainEventType type, UITrainStop stop)
        {

            switch (type)
            {
                case TrainEventType.ViewStation:
                    this.FocusOnCoords(stop.station.tile.coords);
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Create appends the station unless it is already the last stop, so one station never
        /// appears twice in a row but may appear again later: from A, B, clicking A gives A, B, A,
        /// and clicking A again changes nothing. DeleteStation removes the last occurrence and then
        /// merges neighbours that became equal.
        /// </summary>
        private void OnTrainStationHexEvent(TrainEventType type, UITrainStopHex stop)
        {
            int routeIndex;
            bool create = false;
            switch (type)
            {
                case TrainEventType.Create:

                    routeIndex = this.route.IndexOf(stop.station);
                    // IndexOf returns -1 for a station not in the route, so that case also
                    // appends.
                    if (routeIndex == -1 || routeIndex != (this.route.Count - 1))
                    {
                        this.route.Add(stop.station);
                        create = true;
                        GameControl.game.soundControl.Play(Sounds.ToggleOn);
                    }
                    break;
                case TrainEventType.DeleteStation:
                    routeIndex = this.route.LastIndexOf(stop.station);
                    if (routeIndex != -1)
                    {
                        this.route.RemoveAt(routeIndex);
                        // remove 
                        if (this.route.Count > 1)
                        {
                            // Runs backwards so RemoveAt does not shift entries that are still to
                            // be compared; removing B from A, B, A leaves A, A, which becomes A.
                            for (int i = this.route.Count - 1; i >= 1; i--)
                            {
                                if (this.route[i] == this.route[i - 1])
                                {
                                    this.route.RemoveAt(i);
                                }
                            }
                        }

                    }
                    // The path is recomputed even when the station was not found in the route.
                    create = true;
                    GameControl.game.soundControl.Play(Sounds.ToggleOff);
                    break;
            }

            if (create) this.CreatePath();
        }

        private void CreatePath()
        {
            // The train receives the route before any check, so it holds the new route even if a
            // leg below turns out unreachable.
            this.train.CreatePath(this.route);
            int a;
            int count = this.route.Count;
            int b;
            int itemsCount = TrainStationItems.Count;
            if (count <= 1)
            {
                // With one stop or none there are no legs to check, so only the display is
                // refreshed.
                this.UpdateStops();
                return;
            }
            for (b = 0; b < itemsCount; b++)
            {
                TrainStationItems[b].ShowWarning(false);
                // Only rows bound to a station have a hex whose warning must be reset.
                if (TrainStationItems[b].station != null)
                {
                    _hexStations[TrainStationItems[b].station].ShowWarning(false);
                }
            }

            // Check if path is last
            if (this.train.hasPath && this.train.path[this.train.pathL - 1] != this.train.route[this.train.route.Count - 1].tile)
            {
                // Reached only when the train has a path that does not end on the last route
                // station's tile; each leg from one stop to the next is then searched to find the
                // first stop that cannot be reached.
                List<data.location.Tile> path;

                TrainStation from = route[0];
                for (a = 1; a < count; a++)
                {
                    TrainStation to = route[a];

                    // A null or empty result means there is no path for this leg.
                    path = GameControl.game.map.FindPath(from.tile, to.tile);
                    if (path == null || path.Count == 0)
                    {
                        for (b = 0; b < itemsCount; b++)
                        {
                            if (TrainStationItems[b].station == to)
                            {
                                TrainStationItems[b].ShowWarning(true);
                                this._hexStations[to].ShowWarning(true);
                                // Returns after flagging the first row showing the unreachable
                                // stop, so UpdateStops and UpdateCargoStop are skipped; if no row
                                // shows that stop, the check goes on to the next leg.
                                return;
                            }
                        }
                    }
                    from = to;
                }

            }
            this.UpdateStops();
            this.UpdateCargoStop();
        }

        private void OnToggleOn()
        {
            this.SetAllStops(true);
            GameControl.game.soundControl.Play(Sounds.ToggleOn);
        }

        private void OnToggleOff()
        {
            this.SetAllStops(false);
            GameControl.game.soundControl.Play(Sounds.ToggleOff);
        }
        /// <summary>
        /// Setting AutoAdd.isOn raises onValueChanged when the value changes, so OnToggleAuto may
        /// call back into this method once; on that second pass the toggle already holds the value
        /// and raises nothing.
        /// </summary>
        private void SetAllStops(bool state)
        {

            this.AutoAdd.isOn = state;
            this.train.autoStops = state;
            MaterialTransfer transfer;
            for (int i = this.train.transfers.Count - 1; i >= 0; i--)
            {
                // Transfer IDs missing from the map's transfer registry are skipped.
                if (GameControl.game.map.transfer.transfers.TryGetValue(this.train.transfers[i], out transfer))
                {
                    GameControl.game.map.transfer.SetTransferEnabled(transfer, state);
                }
            }
        }

        private void OnShowStations()
        {
            // Closes the other side panel first so that only one is open at a time.
            this.OnCloseAdvanced();
            this.StationsPanel.gameObject.SetActive(true);

            // Slides the panel to x 256 over one second.
            this.StationsPanel.DOAnchorPosX(256, 1).SetEase(Ease.OutExpo);
            GameControl.game.soundControl.Play(Sounds.GenericOpen);
        }

        private void OnCloseStations()
        {
            // Only animates and plays the sound when the panel is visible.
            if (this.StationsPanel.gameObject.activeSelf)
            {
                // The panel is deactivated only after the slide back has finished.
                this.StationsPanel.DOAnchorPosX(0, 0.5f).SetEase(Ease.OutExpo).OnComplete(delegate ()
                {
                    this.StationsPanel.gameObject.SetActive(false);
                });
                GameControl.game.soundControl.Play(Sounds.GenericClose);
            }
        }

        private void OnShowAdvanced()
        {
            this.OnCloseStations();
            this.AdvancedPanel.gameObject.SetActive(true);

            this.AdvancedPanel.DOAnchorPosX(256, 1).SetEase(Ease.OutExpo);
            GameControl.game.soundControl.Play(Sounds.GenericOpen);

        }

        private void OnCloseAdvanced()
        {
            if (this.AdvancedPanel.gameObject.activeSelf)
            {
                this.AdvancedPanel.DOAnchorPosX(0,0.5f).SetEase(Ease.OutExpo).OnComplete(delegate ()
                {
                    this.AdvancedPanel.gameObject.SetActive(false);
                });
                GameControl.game.soundControl.Play(Sounds.GenericClose);
            }
        }

        /// <summary>
        /// Moves one station within the local route to match a drag in the list, then revalidates
        /// through CreatePath; dragging from 0 to 2 in A, B, C removes A, giving B, C, and inserts
        /// it at 2, giving B, C, A.
        /// </summary>
        private void OnStationReorder(UnityEngine.UI.Extensions.ReorderableList.ReorderableListEventStruct reorderEvent)
        {

            // A drop at the same position leaves the route and path unchanged.
            if (reorderEvent.FromIndex == reorderEvent.ToIndex) return;

            // Retrieve from array
            int index = Mathf.Max(0, Mathf.Min(this.route.Count, reorderEvent.FromIndex));
            TrainStation station = this.route[index];

            this.route.RemoveAt(index);

            // The target index is clamped to the shortened list, so it can be at most the new
            // count, which appends.
            index = Mathf.Max(0, Mathf.Min(this.route.Count, reorderEvent.ToIndex));
            this.route.Insert(index, station);

            GameControl.game.soundControl.Play(Sounds.GenericBeep);
            this.CreatePath();

        }

        /*
         * Helpers 
         */

        private void UpdateStationHexTiles()
        {
            // Places one pooled hex on the world position of each map station under mapUI and
            // registers it in both the list and the dictionary; called from Open, with
            // ClearStations returning the hexes.
            UITrainStopHex hex;

            List<TrainStation> stations = GameControl.game.map.trainStations;
            int i, len = stations.Count;
            TrainStation station;
            for (i = 0; i < len; i++)
            {

                station = stations[i];
                hex = this.GetStopHex();
                hex.transform.SetParent(this.mapUI, false);
                hex.Setup(station);
                hex.transform.position = HexMap.GetPosition(station.tile.coords.row, station.tile.coords.col);
                this._hexStationList.Add(hex);
                this._hexStations[station] = hex;

            }


        }

        private void ClearStations()
        {
            int i;
            int len = this._hexStationList.Count;
            for (i = 0; i < len; i++)
            {
                this.ReturnStopHex(this._hexStationList[i]);
            }
            // The dictionary is not cleared here; the next UpdateStationHexTiles overwrites its
            // entries by station.
            this._hexStationList.Clear();

            // clear items
            len = this.TrainStationItems.Count;
            for (i = 0; i < len; i++)
            {
                this.TrainStationItems[i].Clear();
                this.TrainStationItems[i].transform.SetParent(this._poolStorage.transform, false);
            }

        }

        private void UpdateCargoStopHexTiles()
        {
            // Clears first, so the cargo hexes always match the train's current transfers.
            this.ClearCargoStopHex();

            MaterialTransfer transfer;
            int i, len = this.train.transfers.Count;
            for (i = 0; i < len; i++)
            {
                if (GameControl.game.map.transfer.transfers.TryGetValue(this.train.transfers[i], out transfer))
                {
                    // The source and target are each checked, so one transfer marks two buildings;
                    // a building already marked by an earlier transfer gets the new transfer's
                    // icons added through UpdateIcons.
                    if (this._hexCargoStop.ContainsKey(transfer.source))
                    {
                        this._hexCargoStop[transfer.source].UpdateIcons(transfer);
                    }
                    else
                    {
                        this._hexCargoStop[transfer.source] = this.CreateCargoHex(transfer, transfer.source);
                    }
                    if (this._hexCargoStop.ContainsKey(transfer.target))
                    {
                        this._hexCargoStop[transfer.target].UpdateIcons(transfer);
                    }
                    else
                    {
                        this._hexCargoStop[transfer.target] = this.CreateCargoHex(transfer, transfer.target);
                    }
                }

            }
        }

        /// <summary>
        /// Takes a hex from the pool, binds it to the transfer and building, places it on the
        /// building's tile and registers it under that building.
        /// </summary>
        private UITrainCargoHex CreateCargoHex(MaterialTransfer transfer, Building building)
        {

            UITrainCargoHex hex = this.GetCargoHex();
            hex.Setup(transfer, building);
            hex.transform.position = HexMap.GetPosition(building.tile.coords.row, building.tile.coords.col);
            this._hexCargoStop[building] = hex;
            // Guards against adding the same hex to the list twice.
            if (!this._hexCargoStopList.Contains(hex))
            {
                this._hexCargoStopList.Add(hex);
            }
            return this._hexCargoStop[building];
        }

        /// <summary>
        /// Returns every cargo hex to the pool and empties both the list and the dictionary.
        /// </summary>
        private void ClearCargoStopHex()
        {
            int i;
            int len = this._hexCargoStopList.Count;
            for (i = 0; i < len; i++)
            {
                this.ReturnCargoHex(this._hexCargoStopList[i]);
            }
            this._hexCargoStopList.Clear();
            this._hexCargoStop.Clear();
        }

        private void OnDelete()
        {
            // Does nothing when no listener is attached.
            if (this.routeEvent != null)
            {
                this.routeEvent(TrainEventType.Delete);
            }
        }

        private void OnToggleAuto(bool value)
        {
            if (this.train != null)
            {
                this.train.autoStops = value;
                // Turning auto off only clears the flag; turning it on also enables every transfer
                // of the train.
                if (value)
                {
                    this.SetAllStops(true);
                }
            }
        }

        private void OnItemLoaded(RecyclableListItemBase item)
        {
            (item as UICargoStop).Setup(this.train.transferCargo[this.train.transfers[item.Index]], this.train);
        }

        private void OnTrackStopSelected(UICargoStop stop)
        {
            // Any manual toggle turns auto mode off; setting isOn to false raises
            // OnToggleAuto(false), which only clears the flag.
            this.train.autoStops = false;
            this.AutoAdd.isOn = false;
            MaterialTransfer transfer;
            if (GameControl.game.map.transfer.transfers.TryGetValue(stop.trainStop.transferID, out transfer))
            {
                GameControl.game.map.transfer.SetTransferEnabled(transfer, !transfer.enabled);
                // The check mark follows the transfer's state after the flip.
                stop.checkMark.SetActive(transfer.enabled);
            }
        }


        #region IListItemPool implementation
        /// <summary>
        /// Reuses the oldest pooled row or instantiates the template; the click handler is attached
        /// only at instantiation, so a reused row keeps exactly one handler.
        /// </summary>
        public RecyclableListItemBase CreateItem()
        {
            UICargoStop component = null;
            if (this._poolCargoStop.Count > 0)
            {
                component = this._poolCargoStop[0];
                this._poolCargoStop.RemoveAt(0);
            }
            else
            {
                GameObject hxStop = GameObject.Instantiate(this.CellTrackTemplate);
                component = hxStop.GetComponent<UICargoStop>();
                component.stopSelected += this.OnTrackStopSelected;
            }
            return component;
        }

        public void StoreItem(RecyclableListItemBase item)
        {
            // Cleared before pooling so a reused row carries no data from its previous transfer.
            item.Clear();
            this._poolCargoStop.Add(item as UICargoStop);
        }
        #endregion

        #region pools
        /// <summary>
        /// A pooled hex is reactivated, while a new one is subscribed to hex events once; the
        /// caller parents and positions it either way.
        /// </summary>
        private UITrainStopHex GetStopHex()
        {
            UITrainStopHex hex = null;
            if (this._poolStopsHex.Count > 0)
            {
                hex = this._poolStopsHex[0];
                this._poolStopsHex.RemoveAt(0);
                hex.gameObject.SetActive(true);
            }
            else
            {
                GameObject hxStop = GameObject.Instantiate(StopHexTemplate);
                hex = hxStop.GetComponent<UITrainStopHex>();
                hex.stopSelected += this.OnTrainStationHexEvent;
            }
            return hex;
        }

        private void ReturnStopHex(UITrainStopHex item)
        {
            item.Clear();
            this._poolStopsHex.Add(item);

        }

        /// <summary>
        /// New cargo hexes are parented under mapUI here, and pooled ones keep that parent, so the
        /// caller only positions them.
        /// </summary>
        private UITrainCargoHex GetCargoHex()
        {
            UITrainCargoHex hex = null;
            if (this._poolCargoStopHex.Count > 0)
            {
                hex = this._poolCargoStopHex[0];
                this._poolCargoStopHex.RemoveAt(0);
                hex.gameObject.SetActive(true);
            }
            else
            {
                GameObject hxStop = GameObject.Instantiate(CargoHexTemplate);
                hex = hxStop.GetComponent<UITrainCargoHex>();
                hex.transform.SetParent(this.mapUI, false);
            }
            return hex;
        }

        private void ReturnCargoHex(UITrainCargoHex item)
        {
            // Hidden on return, and shown again by GetCargoHex when reused.
            item.gameObject.SetActive(false);
            item.Clear();
            this._poolCargoStopHex.Add(item);
        }
        #endregion

    }
}
