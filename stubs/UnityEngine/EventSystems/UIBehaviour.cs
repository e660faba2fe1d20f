// Stand-in for UnityEngine.EventSystems.UIBehaviour: the base of the UI components, whose
// life-cycle methods are virtual so that subclasses override them.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
    }
}
