/*
 * Renders the game map as hex tile objects and manages the moving pieces drawn over it. UpdateMap
 * queues each tile through AddTile, and a single coroutine, RevealTiles, creates the tiles in
 * time-limited batches from the tile pool kept in the game's map values. It records each created
 * tile in a lookup that GetHexTile reads. Trains, one-shot cargo movers and clouds are pooled
 * objects parented under MovingParent, and trains are also kept in a list that TickUpdate and
 * UpdateTrain walk. Clear returns tiles to the pool when a game map exists, returns all train
 * movers and resets the area layer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using meldenex.control;
using meldenex.data.location;
using meldenex.ui.components;
using meldenex.map.moving;
using DG.Tweening;
using meldenex.data;
using meldenex.industry;
using meldenex.industry.transport;

namespace meldenex.map
{
    public class HexMap : MonoBehaviour 
    {
        /// <summary>
        /// Pixel sizes of a tile sprite. Each float constant below equals its pixel counterpart
        /// divided by 100: 222 gives 2.22, 111 gives 1.11, 192 gives 1.92 and 256 gives 2.56.
        /// </summary>
        public const int TileWidthPixels    = 222;
        public const int TileWidthHPixels   = 111;

        public const int TileHeight75Pixels = 192;
        public const int TileHeightPixels   = 256;

        /// <summary>
        /// World-space tile metrics used by GetPosition and by the bounds in UpdateMap. TileWH is
        /// half the width, TileHH is half the height, and TileH75 is three quarters of the height,
        /// which is the vertical step between rows.
        /// </summary>
        public const float TileWidth = 2.22f;
        public const float TileWH    = 1.11f;

        public const float TileHeight = 2.56f;
        public const float TileHH     = 1.28f;
        public const float TileH75    = 1.92f;

        public const float TileC      = 0.64f;
        public const float TileM      = 0.5765766f;

        /// <summary>
        /// Awake copies this into a static field on HexTile, so one particle system serves the
        /// building drop effect of every tile.
        /// </summary>
        public ParticleSystem SmokeParticles;

        public GameObject Selected;

        public GameObject MovingSource;
        public GameObject CloudSource;

        public Zeppelin zeppelin;

        public Transform TilesParent;
        public Transform MovingParent;

        public HexArea hexArea;

        public UICityUpgrade cityUpgrade;

        public HexLaunch hexLaunch;

        /// <summary>
        /// Counts live clouds. SpawnCloud raises it and ClearCloud lowers it, and TickUpdate spawns
        /// only while it is below 5. Starting from 100, no cloud spawns until the count has been
        /// brought down that far.
        /// </summary>
        internal int clouds = 100;

        /// <summary>
        /// Holds revealed tiles keyed by their data. A tile still waiting in _pendingTiles is not
        /// in here yet.
        /// </summary>
        private Dictionary<Tile, HexTile> _tileMap;
        /// <summary>
        /// First-in, first-out queue of tiles waiting for RevealTiles.
        /// </summary>
        private List<Tile> _pendingTiles;
        private List<HexTile> _tiles;
        /// <summary>
        /// Holds train movers only. Cargo movers from AddCargo and AddDirectCargo are never added,
        /// so TickUpdate and UpdateTrain never reach them.
        /// </summary>
        private List<Moving> _trains;

        private Tile _selectedTile;

        /// <summary>
        /// Caches _trains.Count and is refreshed after every add, remove and clear. The loops
        /// iterate up to this value rather than the live count.
        /// </summary>
        private int tL;

        /// <summary>
        /// SetSelected reuses this vector so that it does not allocate on each call.
        /// </summary>
        private Vector3 selVector;
        private Vector3 one = new Vector3(1f, 1f, 1f);

        private Rect    bounds;

        /// <summary>
        /// True while a RevealTiles coroutine is running, so AddTile starts at most one at a time.
        /// </summary>
        private bool revealing = false;

        /// <summary>
        /// The delay between reveal batches is cached so that no new yield object is allocated per
        /// batch.
        /// </summary>
        private WaitForSeconds wait;

        /// <summary>
        /// Inactive objects ready for reuse. The Get methods take from the front and the Store
        /// methods append.
        /// </summary>
        private List<Moving> _poolMoving;
        private List<Cloud> _poolCloud;

        /// <summary>
        /// Maps grid coordinates to a local position. Odd rows shift right by half a tile, rows
        /// step up by three quarters of a tile height, and z is minus the row. For example, row 3,
        /// col 2 gives (2*2.22+1.11, 3*1.92, -3) = (5.55, 5.76, -3).
        /// </summary>
        public static Vector3 GetPosition(int row, int col)
        {
            return new Vector3(
                col * TileWidth + ((row % 2 == 0) ? 0 : TileWH),
                row * TileH75,
                -row);
        }

        /// <summary>
        /// Gives the same result as the overload above, but writes it into store so callers can
        /// reuse one vector.
        /// </summary>
        public static void GetPosition(int row, int col, ref Vector3 store)
        {
            store.Set(
                col * TileWidth + ((row % 2 == 0) ? 0 : TileWH),
                row * TileH75,
                -row);
        }

        /// <summary>
        /// Creates the collections that every other method relies on. It also shares the smoke
        /// particles with HexTile, parks the selection marker off the map and hides the city
        /// upgrade panel.
        /// </summary>
        private void Awake()
        {
            _tileMap     = new Dictionary<Tile, HexTile> ();
            _pendingTiles= new List<Tile>();
            _tiles       = new List<HexTile>();

            _poolMoving  = new List<Moving>();
            _poolCloud   = new List<Cloud>();

            _trains      = new List<Moving>();

            HexTile.SmokeParticles = SmokeParticles;
            SmokeParticles.Stop();

            selVector = new Vector3(0, 0, 0);
            // A null tile places the marker at row and column -1000, far from any map tile.
            SetSelected(null);

            cityUpgrade.Hide();

            wait = new WaitForSeconds(0.01f);
        }

        public void ShowZeppelin()
        {
            // Only one zeppelin drift runs at a time, so a call made while it is active is
            // ignored.
            if (zeppelin.isActive)
            {
                return;
            }

            zeppelin.Drift(this);
        }

        public void TickUpdate()
        {
            Moving moving;

            // Walks backwards over the cached train count and skips any entry that is not a train.
            for (int i = tL - 1; i >= 0; i--)
            {
                moving = _trains[i];

                if (moving.isTrain)
                {
                    moving.TickUpdate();
                }
            }

            // CLOUDS

            if (clouds < 5 && Random.value < 0.1f)
            {
                // Reached on roughly one tick in ten, and only while fewer than five clouds are
                // counted.
                SpawnCloud();
            }
        }

        /// <summary>
        /// Refreshes the label of every mover bound to this train, so several matches would all be
        /// updated.
        /// </summary>
        public void UpdateTrain(Train train)
        {
            Moving moving;

            for (int i = tL - 1; i >= 0; i--)
            {
                moving = _trains[i];

                if (moving.isTrain && moving.train == train)
                {
                    moving.label.text = train.name;
                }
            }
        }

        /// <summary>
        /// Moves the marker onto the tile's grid position, or off the map when tile is null.
        /// </summary>
        public void SetSelected(Tile tile)
        {
            if (tile != null)
            {
                GetPosition(
                    tile.coords.row,
                    tile.coords.col,
                    ref selVector);
            }
            else
            {
                GetPosition(
                    -1000,
                    -1000,
                    ref selVector);
            }

            Selected.transform.localPosition = selVector;
        }

        /// <summary>
        /// Plays the sound and shows the panel only when this map is active in the hierarchy and
        /// the tile's coordinates are on screen. Otherwise the upgrade goes unannounced.
        /// </summary>
        public void ShowCityUpgrade(HexTile tile)
        {
            if (gameObject.activeInHierarchy && 
                GameControl.game.InScreen(tile.tileData.coords))
            {
                GameControl.game.soundControl.Play(Sounds.CityUpgrade);

                cityUpgrade.Show(tile);
            }
        }

        /// <summary>
        /// Queues every non-null tile for reveal. It then derives the map bounds from the area
        /// coordinates and stores them back in the game data, and updates hexArea last.
        /// </summary>
        public void UpdateMap(Map map)
        {
            bounds = GameControl.game.gameData.mapBounds;

            foreach (KeyValuePair<int, Tile> item in map.idTiles)
            {
                if (item.Value != null)
                {
                    AddTile(item.Value);
                }
            }

            Coords coords;

            // The extremes start at zero, so the range always includes column and row 0, even when
            // every area lies on one side. The else-if is enough because a value below a minimum
            // of at most 0 can never also exceed a maximum of at least 0.
            int minX = 0;
            int maxX = 0;
            int minY = 0;
            int maxY = 0;

            foreach (KeyValuePair<int, Area> item in map.idAreas)
            {
                coords = item.Value.coords;

                if (coords.col < minX)
                {
                    minX = coords.col;
                }
                else if (coords.col > maxX)
                {
                    maxX = coords.col;
                }

                if (coords.row < minY)
                {
                    minY = coords.row;
                }
                else if (coords.row > maxY)
                {
                    maxY = coords.row;
                }
            }

            // Work out map bounds dynamically for any size map.

            if (map is AreasMap)
            {
                // Only area maps recompute bounds; for any other map, the bounds read from the
                // game data are written back unchanged. For example, AREA_WIDTH 10 and maxX 2 give
                // xMax = 2.22 * 10 * 2 = 44.4. The y range uses the full tile height rather than
                // the row step.
                AreasMap areasMap = map as AreasMap;

                bounds.xMin = TileWidth * areasMap.AREA_WIDTH * minX;
                bounds.xMax = TileWidth * areasMap.AREA_WIDTH * maxX;
                bounds.yMin = TileHeight * areasMap.AREA_HEIGHT * minY;
                bounds.yMax = TileHeight * areasMap.AREA_HEIGHT * maxY;
            }

            GameControl.game.gameData.mapBounds = bounds;

            hexArea.UpdateMap(map);
        }

        public void Clear()
        {
            // Emptying the queue here means tiles still waiting are dropped and a running reveal
            // loop ends after its current batch.
            _tileMap.Clear();
            _pendingTiles.Clear();

            // Tiles return to the map's pool only when a game map is set. Without one, the list is
            // emptied and the objects are left as they are.
            if (GameControl.game.map != null)
            {
                HexTilePool pool = GameControl.game.map.mapValues.mapTiles;

                int L = _tiles.Count;

                for (int i = 0; i < L; i++)
                {
                    pool.StoreTile(_tiles[i]);
                }
            }

            _tiles.Clear();

            // Every train mover goes back to the pool. Cargo movers are not tracked here and are
            // unaffected.
            for (int i = 0; i < tL; i++)
            {
                StoreMoving(_trains[i]);
            }
            _trains.Clear();

            tL = 0;

            hexArea.Clear();
        }

        /// <summary>
        /// Cargo movers are untracked, so only ClearMovable returns them to the pool.
        /// </summary>
        public void AddCargo(bool loading, TrainCargo cargo, int index)
        {
            Moving moving;

            moving = GetMoving();

            moving.SetupCargo(this, loading, cargo, index);
        }

        public void AddDirectCargo(Building building, Building target, ResourceType type, long amount)
        {
            Moving moving;

            moving = GetMoving();

            moving.DirectCargo(this, building, target, type, amount);
        }

        /// <summary>
        /// Registering the mover in _trains is what lets ticks and label updates reach it.
        /// </summary>
        public void AddTrain(Train train)
        {
            Moving moving;

            moving = GetMoving();

            moving.SetupTrain(this, train);

            _trains.Add(moving);
            tL = _trains.Count;
        }

        /// <summary>
        /// Searches from the end and removes and pools only the first match it finds. A train with
        /// no mover is ignored.
        /// </summary>
        public void RemoveTrain(Train train)
        {
            Moving moving;

            for (int i = tL - 1; i >= 0; i--)
            {
                moving = _trains[i];

                if (moving.isTrain && moving.train == train)
                {
                    _trains.Remove(moving);
                    tL = _trains.Count;

                    StoreMoving(moving);
                    return;
                }
            }
        }

        // Animations

        public void ClearMovable(Moving moving)
        {
            StoreMoving(moving);
        }

        public void ClearCloud(Cloud cloud)
        {
            // The counter drops on every call, even if the cloud is already in the pool.
            clouds--;
            StoreCloud(cloud);
        }

        // CONTAINERS

        public HexTile GetHexTile(Tile tile)
        {
            // Returns null for tiles not yet revealed, including those still queued.
            if (_tileMap.ContainsKey(tile))
            {
                return _tileMap[tile];
            }

            return null;
        }
        
        // PRIVATES

        private void AddTile(Tile tile)
        {
            // Ignores tiles that are already queued or already revealed, so repeated UpdateMap
            // calls never add a tile twice.
            if (_pendingTiles.Contains(tile) || _tileMap.ContainsKey(tile))
            {
                return;
            }

            _pendingTiles.Add(tile);

            if (!revealing)
            {
                // The coroutine runs on the game controller's behaviour rather than on this one.
                GameControl.game.StartCoroutine(RevealTiles());

                revealing = true;
            }
        }

        /// <summary>
        /// Drains the queue in batches. Each created tile adds the frame's deltaTime to a running
        /// sum, and a batch stops once that sum reaches 0.5. At 60 frames per second (deltaTime
        /// about 0.0167), a batch creates about 30 tiles and then waits 0.01 seconds. Tiles queued
        /// during a wait are picked up by the next pass.
        /// </summary>
        private IEnumerator RevealTiles()
        {
            float _accumulatedDelta = 0;

            do
            {
                while (_pendingTiles.Count > 0 && _accumulatedDelta < 0.5f)
                {
                    Tile tile = _pendingTiles[0]; _pendingTiles.RemoveAt(0);

                    // The pool does not parent or place tiles, so this loop does both.
                    HexTile hexTile = GameControl.game.map.mapValues.mapTiles.GetTile();
                    hexTile.transform.SetParent(TilesParent, false);
                    hexTile.gameObject.transform.localPosition = GetPosition(tile.coords.row, tile.coords.col);

                    hexTile.Setup(tile);

                    _tiles.Add(hexTile);

                    // GetHexTile can find the tile only from this point on.
                    _tileMap[tile] = hexTile;

                    _accumulatedDelta += Time.deltaTime;
                }

                _accumulatedDelta = 0;

                yield return wait;
            }
            while (_pendingTiles.Count > 0);

            // Loading is switched off here, so buildings that appear from now on get the drop
            // animation in HexTile.
            revealing = false;
            HexTile.Loading = false;

            // TACK ONE LAST FOR LOADING COMPLETE
            yield return wait;
        }

        private void SpawnCloud()
        {
            Cloud cloud = GetCloud();

            cloud.Drift(this);

            clouds++;
        }

        /// <summary>
        /// Reuses the first pooled mover or instantiates MovingSource. It then resets the parent,
        /// scale and a centred pivot, because reused objects keep whatever a previous use left. The
        /// object must carry a RectTransform.
        /// </summary>
        private Moving GetMoving()
        {
            GameObject go;
            Moving moving;

            if (_poolMoving.Count > 0)
            {
                moving = _poolMoving[0];

                moving.gameObject.SetActive(true);
                _poolMoving.RemoveAt(0);

                go = moving.gameObject;
            }
            else
            {
                go = GameObject.Instantiate<GameObject> (MovingSource);
                moving = go.GetComponent<Moving>();
            }

            go.transform.SetParent(MovingParent, false);
            moving.transform.localScale = one;
            (go.transform as RectTransform).pivot = new Vector2(0.5f, 0.5f);

            return moving;
        }

        /// <summary>
        /// Deactivates the mover and kills, without completing, any tweens keyed to it. There is no
        /// duplicate check, so storing the same mover twice would list it twice.
        /// </summary>
        private void StoreMoving(Moving moving)
        {
            moving.gameObject.SetActive(false);

            DOTween.Kill(moving, false);

            _poolMoving.Add(moving);
        }

        /// <summary>
        /// Works like GetMoving but does not reset scale or pivot.
        /// </summary>
        private Cloud GetCloud()
        {
            GameObject go;
            Cloud cloud;

            if (_poolCloud.Count > 0)
            {
                cloud = _poolCloud[0];

                cloud.gameObject.SetActive(true);
                _poolCloud.RemoveAt(0);

                go = cloud.gameObject;
            }
            else
            {
                go = GameObject.Instantiate<GameObject> (CloudSource);
                cloud = go.GetComponent<Cloud>();
            }

            go.transform.SetParent(MovingParent, false);

            return cloud;
        }

        private void StoreCloud(Cloud cloud)
        {
            cloud.gameObject.SetActive(false);

            DOTween.Kill(cloud, false);

            // Duplicate stores are ignored, so a cloud appears in the pool at most once.
            if (!_poolCloud.Contains(cloud))
            {
                _poolCloud.Add(cloud);
            }
        }
    }
}
