// Stand-in for Unity's BaseInputModule (UnityEngine.EventSystems): the base of an input module on the EventSystem's
// object (InControl's InControlInputModule derives from it); the EventSystem calls Process on its first enabled module
// once a frame.
namespace UnityEngine.EventSystems
{
    [RequireComponent(typeof(EventSystem))]
    public abstract class BaseInputModule : UIBehaviour
    {
        protected EventSystem eventSystem => GetComponent<EventSystem>();

        public abstract void Process();

        protected BaseEventData GetBaseEventData() => new BaseEventData(eventSystem);

        // moveDir follows the larger axis, None inside the dead zone
        protected AxisEventData GetAxisEventData(float x, float y, float moveDeadZone)
        {
            var data = new AxisEventData(eventSystem) { moveVector = new Vector2(x, y) };
            if (new Vector2(x, y).sqrMagnitude < moveDeadZone * moveDeadZone) data.moveDir = MoveDirection.None;
            else if (Mathf.Abs(x) > Mathf.Abs(y)) data.moveDir = x > 0f ? MoveDirection.Right : MoveDirection.Left;
            else data.moveDir = y > 0f ? MoveDirection.Up : MoveDirection.Down;
            return data;
        }
    }
}
