/*
 * Kinds of building update event, with UpdateBuilding as the default.
 */
namespace meldenex.ui{
    public enum BuildingEventType{
        UpdateBuilding,
        UpdateMode,
        ChangeSlotEquipment,
        Produce,
    }
}
