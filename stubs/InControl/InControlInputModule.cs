// Stand-in for InControl's InControlInputModule: the UI input module that sends submit, cancel and move (with
// repeat while held) to the EventSystem's selected object, from SubmitAction/CancelAction/MoveAction when set,
// otherwise from the active gamepad (submitButton, cancelButton, left stick and d-pad) and the keyboard (Return,
// Escape, arrows/WASD).
using UnityEngine;
using UnityEngine.EventSystems;

namespace InControl
{
    public class InControlInputModule : BaseInputModule
    {
        public PlayerAction SubmitAction { get; set; }
        public PlayerAction CancelAction { get; set; }
        public PlayerTwoAxisAction MoveAction { get; set; }

        public InputControlType submitButton = InputControlType.Action1;
        public InputControlType cancelButton = InputControlType.Action2;
        public float analogMoveThreshold = 0.5f;
        public float moveRepeatFirstDuration = 0.8f;
        public float moveRepeatDelayDuration = 0.1f;

        bool moveHeld;
        float nextMoveTime;

        bool SubmitWasPressed => SubmitAction != null
            ? SubmitAction.WasPressed
            : InputManager.ActiveDevice.GetControl(submitButton).WasPressed || Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter);

        bool CancelWasPressed => CancelAction != null
            ? CancelAction.WasPressed
            : InputManager.ActiveDevice.GetControl(cancelButton).WasPressed || Input.GetKeyDown(KeyCode.Escape);

        Vector2 MoveVector
        {
            get
            {
                if (MoveAction != null) return MoveAction.Vector;
                var device = InputManager.ActiveDevice;
                var move = device.LeftStick.Vector + device.DPad.Vector;
                move += new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));
                return new Vector2(Mathf.Clamp(move.x, -1f, 1f), Mathf.Clamp(move.y, -1f, 1f));
            }
        }

        /// <summary>
        /// This stub handles no mouse or touch pointer, unlike InControl's module, which also sends
        /// pointer events when its mouse input is allowed. Here a button gets a click only from
        /// submit or from the start's click command.
        /// </summary>
        public override void Process()
        {
            var selected = eventSystem.currentSelectedGameObject;
            if (selected == null) { moveHeld = false; return; }

            if (SubmitWasPressed)
                ExecuteEvents.Execute(selected, GetBaseEventData(), ExecuteEvents.submitHandler);
            else if (CancelWasPressed)
                ExecuteEvents.Execute(selected, GetBaseEventData(), ExecuteEvents.cancelHandler);

            selected = eventSystem.currentSelectedGameObject;
            var move = MoveVector;
            if (Mathf.Abs(move.x) < analogMoveThreshold && Mathf.Abs(move.y) < analogMoveThreshold)
            {
                moveHeld = false;
                return;
            }
            float now = Time.unscaledTime;
            if (moveHeld && now < nextMoveTime) return;
            nextMoveTime = now + (moveHeld ? moveRepeatDelayDuration : moveRepeatFirstDuration);
            moveHeld = true;
            if (selected == null) return;
            var axisData = GetAxisEventData(move.x, move.y, analogMoveThreshold);
            ExecuteEvents.Execute(selected, axisData, ExecuteEvents.moveHandler);
        }
    }
}
