/*
 * Draws one map tile and keeps it in step with its Tile data. Setup subscribes to the data's
 * tileUpdated and buildingUpgraded events, and Clear unsubscribes them before the object is
 * pooled. OnTileUpdated sets visibility from exploration and swaps the ground sprite, resource
 * icon, building sprite or track segments; outside loading, it drops newly appearing buildings in
 * with smoke. OnBuildingUpdated plays a short upgrade animation for extractors and factories, and
 * blocks further upgrades until OnUpgradeAnimationComplete restores the building sprite. The
 * static Loading flag and particle system are shared by every tile.
 */
using UnityEngine;
using meldenex.control;
using meldenex.data.location;
using meldenex.industry;
using meldenex.data;
using DG.Tweening;

namespace meldenex.map
{
    public class HexTile : MonoBehaviour 
    {
        /// <summary>
        /// Set by HexMap.Awake. The one system is reparented to whichever tile last dropped a
        /// building.
        /// </summary>
        public static ParticleSystem SmokeParticles;
        /// <summary>
        /// While true, buildings that appear are shown in place with no drop animation.
        /// HexMap.RevealTiles sets it to false when the reveal queue empties.
        /// </summary>
        public static bool Loading;

        public SpriteRenderer tile;
        public SpriteRenderer building;
        public SpriteRenderer icon;
        public SpriteRenderer warning;
        public SpriteRenderer upgrade;
        public Animator upgradeAnimator;

        public HexTracks tracks;

        /// <summary>
        /// Buildings drop from 1.5 units up. The resource icon sits centred at 0.9 scale on bare
        /// ground, and shrinks to 0.7 and moves down 0.8 when a building is present.
        /// </summary>
        protected static Vector2 BuildingStart      = new Vector2(0, 1.5f);
        protected static Vector2 IconStartSize      = new Vector2(0.9f, 0.9f);
        protected static Vector2 IconStart          = new Vector2(0f, 0f); 
        protected static Vector2 IconBuildingSize = new Vector2(0.7f, 0.7f);
        protected static Vector2 IconBuilding     = new Vector2(0, -0.8f);

        protected Tile _tileData;

        /// <summary>
        /// Becomes true once this tile's building has been placed, so the drop animation plays at
        /// most once per appearance.
        /// </summary>
        protected bool _created = false;

        /// <summary>
        /// Blocks further upgrade animations until the 0.8 second delay has finished.
        /// </summary>
        protected bool _animatingUpgrade = false;

        /// <summary>
        /// Names the animator's integer parameter. Its value 0 is the rest state set after an
        /// upgrade.
        /// </summary>
        protected string Animation = "Animation";

        public Tile tileData { get { return _tileData; } }

        void Awake()
        {
            building.gameObject.SetActive(false);
            upgradeAnimator.enabled = false;
        }

        /// <summary>
        /// Unbinds from the data so a pooled tile no longer reacts to its events, and hides the
        /// building, icon, warning and tracks. The upgrade sprite is left as it is.
        /// </summary>
        public void Clear()
        {
            if (_tileData != null)
            {
                _tileData.tileUpdated -= OnTileUpdated;
                _tileData.buildingUpgraded -= OnBuildingUpdated;

                _tileData = null;
            }

            building.gameObject.SetActive(false);
            icon.gameObject.SetActive(false);
            warning.gameObject.SetActive(false);

            upgradeAnimator.enabled = false;
                        
            tracks.Clear();
        }

        /// <summary>
        /// A second Setup without Clear in between would subscribe the handlers twice. Higher rows
        /// get lower sorting orders and draw behind lower rows; for example, row 5 gets -5 and row
        /// 2 gets -2.
        /// </summary>
        public void Setup(Tile tile)
        {
            _tileData = tile;

            tile.tileUpdated += OnTileUpdated;
            tile.buildingUpgraded += OnBuildingUpdated;

            UpdateResourseIcon();

            SetResourceTile();

            this.tile.sortingOrder = tile.coords.row * -1;

            OnTileUpdated();
        }

        protected void SetResourceTile()
        {
            // Picks the ground sprite by tile type and graphic variation.
            tile.sprite = GameControl.game.values.graphicAssets.GetSprite(_tileData.type, _tileData.graphicVariation);
        }

        /// <summary>
        /// Shows the resource icon at its bare-ground size and position, or hides it when the tile
        /// has no resource.
        /// </summary>
        protected void UpdateResourseIcon()
        {
            if (_tileData.resourceType != ResourceType.NULL)
            {
                icon.gameObject.SetActive(true);
                icon.sprite = GameControl.game.values.resourceIcons.ResolveType(_tileData.resourceType);
                icon.transform.localScale = IconStartSize;
                icon.transform.localPosition = IconStart;
            }
            else
            {
                icon.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Does nothing when there is no building. None and Yellow leave the warning object active
        /// with no sprite, so nothing is drawn. A building with no warning hides it.
        /// </summary>
        protected void OnWarningUpdated()
        {
            if (_tileData.building != null)
            {
                if (_tileData.building.warning)
                {
                    switch (_tileData.building.warningType)
                    {
                        case WarningType.None:
                        case WarningType.Yellow: warning.sprite = null; break;
                        case WarningType.Green: warning.sprite  = GameControl.game.values.commonGraphicAssets.spriteMapWarningGreen; break;
                        case WarningType.Red:   warning.sprite  = GameControl.game.values.commonGraphicAssets.spriteMapWarningRed; break;
                        case WarningType.Off:   warning.sprite  = GameControl.game.values.commonGraphicAssets.spriteMapOff; break;
                    }

                    warning.gameObject.SetActive(true);
                }
                else
                {
                    warning.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Extractor upgrades use animation 1 and factory upgrades use 2, each shifted by 2 on Mars
        /// to 3 and 4. Other building types and tiles without a building change nothing. Calls that
        /// arrive during a running upgrade are dropped, not queued.
        /// </summary>
        protected void OnBuildingUpdated()
        {
            if (_animatingUpgrade)
            {
                return;
            }

            int planetOffset = _tileData.area.map.planet == Planet.Mars ? 2 : 0;

            if (_tileData.hasBuilding)
            {
                if (_tileData.building.type == BuildingType.Extractor)
                {
                    _animatingUpgrade = true;
                    building.gameObject.SetActive(false);
                    upgrade.gameObject.SetActive(true);
                    upgradeAnimator.enabled = true;
                    upgradeAnimator.SetInteger(Animation, 1 + planetOffset);

                    // The delayed call is not tied to this object, so it still fires if the tile
                    // is cleared or pooled in the meantime.
                    DOVirtual.DelayedCall(0.8f, OnUpgradeAnimationComplete);
                }
                else if (_tileData.building.type == BuildingType.Factory)
                {
                    _animatingUpgrade = true;
                    building.gameObject.SetActive(false);
                    upgrade.gameObject.SetActive(true);
                    upgradeAnimator.enabled = true;
                    upgradeAnimator.SetInteger(Animation, 2 + planetOffset);

                    DOVirtual.DelayedCall(0.8f, OnUpgradeAnimationComplete);
                }
            }
        }

        /// <summary>
        /// Always clears the busy flag, but restores the building sprite only if the tile is still
        /// bound and still has a building.
        /// </summary>
        protected void OnUpgradeAnimationComplete()
        {
            _animatingUpgrade = false;

            if (_tileData != null && _tileData.hasBuilding)
            {
                upgradeAnimator.SetInteger(Animation, 0);

                building.gameObject.SetActive(true);
                upgrade.gameObject.SetActive(false);
                upgradeAnimator.enabled = false;
            }
        }

        /// <summary>
        /// The tile is hidden while its area is unexplored. Tiles holding an UnlockBuilding stay
        /// visible but skip the rest of the update.
        /// </summary>
        protected virtual void OnTileUpdated()
        {
            gameObject.SetActive(tileData.area.explored);

            if (!tileData.area.explored)
            {
                if (tileData.hasBuilding && tileData.building is UnlockBuilding)
                {
                    gameObject.SetActive(true);
                }

                return;
            }

            icon.gameObject.SetActive(tileData.hasAccess);

            // Decides whether this appearance animates. When the building sprite is currently
            // hidden, the building counts as already created during loading and as not created
            // otherwise. An already visible building keeps its flag.
            if (!building.gameObject.activeSelf)
            {
                _created = Loading;
            }

            building.gameObject.SetActive(_tileData.hasBuilding);

            if (_tileData.hasBuilding)
            {
                if (_tileData.building is ExtractorBuilding)
                {
                    // A Metropolis with a first factory ingredient shows that ingredient; every
                    // other extractor shows its own resource.
                    if (_tileData.building is Metropolis && 
                        (_tileData.building as Metropolis).factoryResource.ingredient1.type != ResourceType.NULL)
                    {
                        icon.sprite = GameControl.game.values.resourceIcons.ResolveType(
                            (_tileData.building as Metropolis).factoryResource.ingredient1.type);
                    }
                    else
                    {
                        icon.sprite = GameControl.game.values.resourceIcons.ResolveType((_tileData.building as ExtractorBuilding).resource.type);
                    }

                    icon.gameObject.SetActive(true);
                    icon.transform.localScale = IconBuildingSize;
                    icon.transform.localPosition = IconBuilding;
                }
                else
                {
                    icon.gameObject.SetActive(false);
                }

                // Sets the building and ground sprites for the type and level before the
                // type-specific adjustments below.
                GameControl.game.values.graphicAssets.SetTile(
                    _tileData.building.type, building, tile, _tileData.building.baseLevel);

                switch (_tileData.building.type)
                {
                    // Track tiles hide the building sprite and draw connecting segments instead.
                    case BuildingType.Tracks: 
                        building.gameObject.SetActive(false);
                        tracks.OnTileUpdated(_tileData); 
                        break;
                    case BuildingType.Metropolis:
                        building.transform.localPosition = new Vector3(0, 0.5f);

                        // Asks the map for the upgrade panel on every update while justUpgraded
                        // stays set.
                        if ((_tileData.building as Metropolis).justUpgraded)
                        {
                            GameControl.game.hexMap.ShowCityUpgrade(this);
                        }
                        break;
                }

                // Drops the building from 1.5 units to its resting height (0.5 for a Metropolis,
                // otherwise 0) with a bounce over half a second, and moves the shared smoke to
                // this tile. A hidden building, as on track tiles, skips the effect but is still
                // marked created.
                if (!_created)
                {
                    if (building.gameObject.activeSelf)
                    {
                        building.transform.localPosition = BuildingStart;
                        float y = _tileData.building.type == BuildingType.Metropolis ? 0.5f : 0f;

                        building.transform.DOLocalMoveY(y, 0.5f).SetEase(Ease.OutBounce);

                        SmokeParticles.transform.SetParent(tracks.transform, false);
                        SmokeParticles.Play();
                    }

                    _created = true;
                }

                OnWarningUpdated();
            }
            else
            {
                // Hides every track segment unless the data still reports a TrainTracks building.
                tracks.OnTileUpdated(_tileData);

                warning.gameObject.SetActive(false);

                SetResourceTile();

                // The icon was already hidden above for tiles without access, so only accessible
                // tiles get it refreshed.
                if (tileData.hasAccess)
                {
                    UpdateResourseIcon();
                }
            }
        }
    }
}
