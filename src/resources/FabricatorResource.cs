/*
 * What a fabricator needs to build one drill (one row of DrillValues): a number of engineers and
 * two ingredients, each with its amount.
 */
using meldenex.data;

namespace meldenex.resources
{
    public class FabricatorResource
    {
        /// <summary>
        /// The drill type this entry builds.
        /// </summary>
        public ResourceType type;

        private ResourceQuantity engineers;
        private ResourceQuantity ingredient1;
        private ResourceQuantity ingredient2;

        public FabricatorResource(ResourceType type, ResourceQuantity engineers, ResourceQuantity ingredient1, ResourceQuantity ingredient2)
        {
            this.type = type;
            this.engineers = engineers;
            this.ingredient1 = ingredient1;
            this.ingredient2 = ingredient2;
        }

        public long GetEngineers()
        {
            return engineers.quantity;
        }

        public ResourceType GetIngredient1Type()
        {
            return ingredient1.type;
        }

        public long GetIngredient1Quantity()
        {
            return ingredient1.quantity;
        }

        public ResourceType GetIngredient2Type()
        {
            return ingredient2.type;
        }

        public long GetIngredient2Quantity()
        {
            return ingredient2.quantity;
        }

        /// <summary>
        /// True for the engineers' type and for either ingredient type.
        /// </summary>
        public bool HasRequirement(ResourceType type)
        {
            return type == engineers.type || type == ingredient1.type || type == ingredient2.type;
        }
    }
} // namespace meldenex.resources
