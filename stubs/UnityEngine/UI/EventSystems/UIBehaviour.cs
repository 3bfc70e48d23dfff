// Stand-in for Unity's UIBehaviour (UnityEngine.EventSystems): the base of the UI components, whose lifecycle
// messages are protected virtuals that subclasses (the game's Selectables among them) override.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }

        public virtual bool IsActive() => isActiveAndEnabled;
    }
}
