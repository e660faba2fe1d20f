/*
 * A crafted resource: a Resource plus the one or two ingredients, with the amount of each, that
 * one unit takes. The ingredients stay null until SetIngredients is called. Cities, launch pads,
 * warehouses and unlock buildings also keep one, with the values left at their defaults, to hold
 * what they are asking for.
 */
using meldenex.data;

namespace meldenex.resources
{
    public class FactoryResource : Resource
    {
        public ResourceQuantity ingredient1;
        public ResourceQuantity ingredient2;
        public bool doubleIngredients;

        public FactoryResource(ResourceType type, double baseValue = 0, int baseProduction = 0, double baseCost = 0, double baseCostMultiplier = 0)
            : base(type, baseValue, baseProduction, baseCost, baseCostMultiplier)
        {
            crafted = true;
        }

        public void SetIngredients(ResourceType type1, int quantity1)
        {
            ingredient1 = new ResourceQuantity(type1, quantity1);
            ingredient2 = null;
            doubleIngredients = false;
        }

        public void SetIngredients(ResourceType type1, int quantity1, ResourceType type2, int quantity2)
        {
            ingredient1 = new ResourceQuantity(type1, quantity1);
            ingredient2 = new ResourceQuantity(type2, quantity2);
            doubleIngredients = true;
        }
    }
} // namespace meldenex.resources
