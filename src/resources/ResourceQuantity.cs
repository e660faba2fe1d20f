/*
 * An amount of one resource type: a recipe ingredient, a drill requirement or a city task. The
 * fields are public and changed in place, so everyone holding the object sees the change;
 * quantityTotal is only kept for city tasks, where it holds the amount the task started with.
 */
using meldenex.data;

namespace meldenex.resources
{
    public class ResourceQuantity
    {
        public ResourceType type;
        public long quantity;
        public long quantityTotal;

        public ResourceQuantity(ResourceType type, long quantity)
        {
            this.type = type;
            this.quantity = quantity;
        }
    }
} // namespace meldenex.resources
