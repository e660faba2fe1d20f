/*
 * Holds one planet's tuning values as inspector fields and copies them into the shared Values
 * object through Apply, which can also hand this planet's tab object to the tech tree UI. It also
 * keeps the planet's resource state: the unlocked list, the list of crafted resources that are
 * available, the list of new resources, and the set of resource types that have a building.
 * UpdateUnlocked rebuilds the unlocked list from the tech tiers and then calls UpdateAvailable.
 * UpdateAvailable rebuilds the available list and then calls UpdateNew, so each list is only
 * correct once the lists before it are current. The virtual members return placeholder values
 * here, and planet subclasses override them.
 */
using meldenex.data;
using meldenex.data.location;
using meldenex.map;
using UnityEngine;
using System.Collections.Generic;
using meldenex.resources;
using meldenex.control;

namespace meldenex.assets.values
{
    public class MapValues : MonoBehaviour
    {
        public float AreaBoostPerLevel;
        public float TechBoostPerLevel;
        
        /// <summary>
        /// Base value, per-step increase and upgrade cost for train storage; Apply copies all three
        /// into Values unchanged, and the storage fields below work the same way.
        /// </summary>
        public int TrainStorageBase = 100;
        public int TrainStorageAdd = 100;
        public int TrainStorageCost = 100;

        public int StorageBase = 100;
        public int StorageAdd = 100;
        public int StorageCost = 100;

        // how much gold and hyperdrive parts do you get for each rocket launched
        public int SpecialCashPerRocket;

        // gold dollar parameters
        public long TechGoldCost;
        public long TechGoldValue;
        public int TechLevelMax;

        // empire building costs
        public int TechBaseCost;
        public int TracksBaseCost;
        public int StationBaseCost;
        public int TrainBaseCost;
        public long WarehouseBaseCost;
        public long FabricatorBaseCost;

        // planet resources
        protected List<ResourceType> _resourcesUnlocked = new List<ResourceType>();
        /// <summary>
        /// The unlocked, new and available lists are handed out by reference through the
        /// properties, so a caller holding one sees every later rebuild.
        /// </summary>
        protected List<ResourceType> _resourcesNew = new List<ResourceType>();
        protected List<ResourceType> _resourcesAvailable = new List<ResourceType>();
        /// <summary>
        /// HasBuilding only checks whether a key is present, so the stored bool is never read;
        /// SetBuilding only ever stores true.
        /// </summary>
        protected Dictionary<ResourceType, bool> _hasBuilding = new Dictionary<ResourceType, bool>();
        /// <summary>
        /// Types already passed to UpdateAvailable as newtype; passing one of them again skips the
        /// rebuild until ClearBuildings empties this list.
        /// </summary>
        protected List<ResourceType> _exploredType = new List<ResourceType>();

        public GameObject techTabs;

        public HexTilePool mapTiles;
        public QuestValues questValues;
        public DrillValues drillValues;
        public TechTreeValues techValues;

        public virtual List<ResourceType> rawMaterials
        {
            get { return null; }
        }
        public virtual List<ResourceType> craftedMaterials
        {
            get { return null; }
        }

        public virtual List<List<ResourceType>> craftedLevels
        {
            get { return null; }
        }

        public virtual string[] cityNames
        {
            get { return null; }
        }

        public List<ResourceType> unlockedResources
        {
            get { return _resourcesUnlocked; }
        }

        /// <summary>
        /// Copies the tuning fields onto the shared Values one by one; TechLevelMax is not copied
        /// and is read here by NormalizeTechLevel.
        /// </summary>
        public virtual void Apply(Values values, bool graphics = true)
        {
            values.AreaBoostPerLevel = AreaBoostPerLevel;
            values.TechBoostPerLevel = TechBoostPerLevel;

            values.TrainStorageBase = TrainStorageBase;
            values.TrainStorageAdd = TrainStorageAdd;
            values.TrainStorageCost = TrainStorageCost;

            values.StorageBase = StorageBase;
            values.StorageAdd = StorageAdd;
            values.StorageCost = StorageCost;

            values.TechBaseCost = TechBaseCost;
            values.TracksBaseCost = TracksBaseCost;
            values.StationBaseCost = StationBaseCost;
            values.TrainBaseCost = TrainBaseCost;
            values.WarehouseBaseCost = WarehouseBaseCost;
            values.FabricatorBaseCost = FabricatorBaseCost;

            // With graphics false, only the values are copied and GameControl's tech tree UI is
            // left alone.
            if (graphics)
            {
                GameControl.game.uiGame.techTree.SetTabs(techTabs);
            }
        }

        #region tile types

        /// <summary>
        /// Ignores the seed and the coordinates, so the base class gives every area tile the same
        /// type.
        /// </summary>
        public virtual TileType RandomAreaTileType(int mapSeed, int row, int col)
        {
            return TileType.DesertPlain;
        }

        #endregion

        #region tech tree

        /// <summary>
        /// The base returns null for every tier, and UpdateUnlocked treats a null tier as adding
        /// nothing.
        /// </summary>
        public virtual List<ResourceType> TechTreeResources(int techLevel)
        {
            return null;
        }

        public virtual TileType startTileType
        {
            get { return TileType.DesertPlain; }
        }

        public virtual List<ResourceType> techTreeTabs
        {
            get { return null; }
        }
        #endregion tech tree

        #region resources
        /// <summary>
        /// Explored types are cleared together with buildings, so the next UpdateAvailable call
        /// rebuilds even for a type it has already seen.
        /// </summary>
        public void ClearBuildings()
        {
            _hasBuilding.Clear();
            _exploredType.Clear();
        }

        public void SetBuilding(ResourceType type)
        {
            _hasBuilding[type] = true;
        }

        public bool HasBuilding(ResourceType type)
        {
            return _hasBuilding.ContainsKey(type);
        }

        public bool IsUnlocked(ResourceType type)
        {
            return _resourcesUnlocked.Contains(type);
        }

        public int unlockedResourcesCount
        {
            get { return _resourcesUnlocked.Count; }
        }

        public virtual int CalculateTechLevel()
        {
            return 1;
        }

        public virtual bool UpdateTechLevel(int techLevel, ResourceType type)
        {
            // by default, techlevel trigger is ignored
            // planets should update their own tech when needed
            return false;
        }

        public void NormalizeTechLevel(int techLevel, out int finalTechLevel)
        {
            // Clamps the level to the range 1 to TechLevelMax and then raises it to at least
            // CalculateTechLevel(); for example, with TechLevelMax 5 an input of 0 becomes 1, and
            // if CalculateTechLevel returns 3 the result is 3.
            if (techLevel <= 0)
            {
                techLevel = 1;
            }

            if (techLevel >= TechLevelMax)
            {
                techLevel = TechLevelMax;
            }

            // always unlock tiers that have already been reached
            techLevel = Mathf.Max(techLevel, CalculateTechLevel());

            finalTechLevel = techLevel;
        }

        public void UpdateUnlocked(int techLevel)
        {
            // The normalized value is written back into the parameter, so the loop below uses the
            // clamped level.
            NormalizeTechLevel(techLevel, out techLevel);

            // for each researched tier
            _resourcesUnlocked.Clear();
            // Tiers are zero-based, and only tiers below the normalized level count: level 3 reads
            // tiers 0, 1 and 2.
            for (int t = 0; t < techLevel; t++)
            {
                // for each resource unlocked at this tier
                List<ResourceType> list = TechTreeResources(t);
                if (list != null)
                {
                    int count = list.Count;
                    for (int r = 0; r < count; r++)
                    {
                        ResourceType type = list[r];
                        // A resource listed in more than one tier is added only once.
                        if (!_resourcesUnlocked.Contains(type))
                        {
                            _resourcesUnlocked.Add(type);
                        }
                    }
                }
            }


            // Called with no type, so the available list is always rebuilt, and that in turn
            // rebuilds the new list.
            UpdateAvailable();
        }

        public void UpdateAvailable(ResourceType newtype = ResourceType.NULL)
        {
            // Rebuilds when no type is given or when the type has not been seen before; a type
            // that was already explored returns at once and keeps the current lists.
            if (newtype == ResourceType.NULL || !_exploredType.Contains(newtype))
            {
                _resourcesAvailable.Clear();

                foreach (ResourceType type in craftedMaterials)
                {
                    // if this is a factory, check that we have the ingredients
                    FactoryResource data = techValues.resources[type] as FactoryResource;
                    // Entries that are not a FactoryResource are skipped and never become
                    // available.
                    if (data == null) continue;
                    bool available = true;

                    // ingredient 1
                    if (!HasBuilding(data.ingredient1.type))
                    {
                        available = false;
                    }

                    // ingredient 2
                    if (data.doubleIngredients)
                    {
                        if (!HasBuilding(data.ingredient2.type))
                        {
                            available = false;
                        }
                    }

                    // The ingredient buildings alone are not enough: the crafted type itself must
                    // also be unlocked by the current tech level.
                    available = available && IsUnlocked(type);
                    // add if available and not present
                    if (available)
                    {
                        if (!_resourcesAvailable.Contains(type))
                        {
                            _resourcesAvailable.Add(type);
                        }
                    }
                }
                // Recording the type here makes a later call with the same type do nothing.
                if (newtype != ResourceType.NULL)
                    _exploredType.Add(newtype);
                UpdateNew();
            }
        }


        /// <summary>
        /// Rebuilds the new list from scratch, raw materials first and then available crafted ones,
        /// so the list order follows that sequence.
        /// </summary>
        public void UpdateNew()
        {
            _resourcesNew.Clear();


            // new resources
            foreach (ResourceType item in rawMaterials)
            {
                AddNewResource(item);
            }

            foreach (ResourceType item in _resourcesAvailable)
            {
                AddNewResource(item);
            }
        }

        /// <summary>
        /// A type counts as new only when it is unlocked and has no building yet; once SetBuilding
        /// is called for it, the next rebuild drops it.
        /// </summary>
        void AddNewResource(ResourceType type)
        {
            // never repeat
            if (_resourcesNew.Contains(type))
            {
                return;
            }

            // if already has a building, skip
            if (HasBuilding(type))
            {
                // remove if already present
                if (_resourcesNew.Contains(type))
                {
                    _resourcesNew.Remove(type);
                }

                return;
            }

            if (IsUnlocked(type))
            {
                _resourcesNew.Add(type);
            }
        }

        public int newMaterials
        {
            get { return _resourcesNew.Count; }
        }


        /// <summary>
        /// The base does nothing, so tiles keep whatever resource they already had unless a
        /// subclass assigns one.
        /// </summary>
        public virtual void CreateResource(Tile tile)
        {
        }

        /// <summary>
        /// The base always returns RawWood, whatever the planet.
        /// </summary>
        public virtual ResourceType GetRandomPlainResource()
        {
            return ResourceType.RawWood;
        }
        #endregion resources

        //-------
        // other features
        //-------

        public List<ResourceType> resourcesNew
        {
            // Returns the live list that UpdateNew clears and refills.
            get { return _resourcesNew; }
        }

        public List<ResourceType> resourcesAvailable
        {
            get { return _resourcesAvailable; }
        }
    } // class MapValues
} // namespace meldenex.assets.values
