/*
 * Collects engineers and two ingredients toward one drill recipe looked up in the map's drill
 * values. StartCreate picks the recipe and zeroes the counters. AddResource adds deliveries while
 * gathering, capping each counter at its requirement, and CheckIfReady stops gathering once all
 * three are met. CreateDrill then clears the counters, ready for the next StartCreate.
 */
using meldenex.control;
using meldenex.data;
using meldenex.data.location;
using meldenex.industry.buildings;
using meldenex.resources;

namespace meldenex.industry
{
    public class Fabricator : Building
    {
        public ResourceType drillType;
        public FabricatorResource resource;

        public bool isGathering;
        public bool isReady;

        public long engineers;
        public long requirement1;
        public long requirement2;

        private ResourceType type1;
        private ResourceType type2;

        public Fabricator(Tile tile) : base(tile)
        {
            type = BuildingType.Fabricator;
            name = "Fabricator";
        }

        public void StartCreate(ResourceType type)
        {
            isGathering = true;
            SetDrillType(type);
            engineers = 0;
            requirement1 = 0;
            requirement2 = 0;
        }

        public void CancelCreate()
        {
            isGathering = false;

            drillType = ResourceType.NULL;
            resource = null;
        }

        private void SetDrillType(ResourceType type)
        {
            drillType = type;
            // A NULL type leaves resource and the ingredient types untouched. If no recipe is
            // found, type1 and type2 keep the values from the previous recipe.
            if (drillType == ResourceType.NULL)
                return;
            resource = tile.area.map.mapValues.drillValues.GetEntry(drillType);
            if (resource != null)
            {
                type1 = resource.GetIngredient1Type();
                type2 = resource.GetIngredient2Type();
            }
        }

        /// <summary>
        /// Acts only when ready. isGathering stays false, so deliveries are ignored until
        /// StartCreate is called again.
        /// </summary>
        public void CreateDrill()
        {
            if (isReady)
            {
                engineers = 0;
                requirement1 = 0;
                requirement2 = 0;
                isReady = false;
            }
        }

        public override void AddResource(ResourceType type, long amount)
        {
            if (!isGathering)
                return;
            // Checks run in the order engineers, ingredient 1, ingredient 2, so a type that
            // matches several slots only fills the first. Overshoot is discarded: needing 10 with
            // 8 held, a delivery of 5 leaves 10.
            if(type == ResourceType.Engineer)
            {
                engineers += amount;
                if(engineers >= resource.GetEngineers())
                {
                    engineers = resource.GetEngineers();
                    CheckIfReady();
                }
            }
            else if (type == type1)
            {
                requirement1 += amount;
                if (requirement1 >= resource.GetIngredient1Quantity())
                {
                    requirement1 = resource.GetIngredient1Quantity();
                    CheckIfReady();
                }
            }
            else if (type == type2)
            {
                requirement2 += amount;
                if (requirement2 >= resource.GetIngredient2Quantity())
                {
                    requirement2 = resource.GetIngredient2Quantity();
                    CheckIfReady();
                }
            }
        }

        public override bool HasCraftingRequirement(ResourceType type)
        {
            if (!isGathering)
                return false;
            if (resource == null)
                return false;
            return resource.HasRequirement(type);
        }

        /// <summary>
        /// Returns what is still missing for the given type; it is zero when not gathering or when
        /// the type is not part of the recipe.
        /// </summary>
        public override long CraftingRequiredAmount(ResourceType type)
        {
            if (!isGathering)
                return 0;
            if (type == ResourceType.Engineer)
                return resource.GetEngineers() - engineers;
            if (type == type1)
                return resource.GetIngredient1Quantity() - requirement1;
            if (type == type2)
                return resource.GetIngredient2Quantity() - requirement2;
            return 0;
        }

        private void CheckIfReady()
        {
            // Called only when one counter reaches its cap; all three must be met before gathering
            // stops.
            isReady = ((engineers >= resource.GetEngineers()) && (requirement1 >= resource.GetIngredient1Quantity()) && (requirement2 >= resource.GetIngredient2Quantity()));
            if (isReady)
                isGathering = false;
        }
    }
}
