/*
 * Defines the interface input actions on an InControl action set: movement, back, two action
 * buttons, an extra button, inventory, quests and four number keys, with keyboard and gamepad
 * default bindings. Update must be called every frame to read the actions and raise both instance
 * events and static events. The static events are attached through SubscribeAction by key. A
 * single press can reach subscribers of both an instance event and its matching static event.
 */
using System;
using Common;
using InControl;
using UI;

namespace Control 
{
	public class InterfaceActionsKeys : PlayerActionSet 
	{
		public PlayerAction moveLeft;
		public PlayerAction moveUp;
		public PlayerAction moveRight;
		public PlayerAction moveDown;
		public PlayerTwoAxisAction move;
		public PlayerAction back;
		public PlayerAction action1;
		public PlayerAction action2;
		public PlayerAction addition;
		public PlayerAction inventoryAction;
		public PlayerAction questsAction;

		public PlayerAction key1;
		public PlayerAction key2;
		public PlayerAction key3;
		public PlayerAction key4;

		/// <summary>
		/// Index 0 holds Key1, and UpdateNumberKey reports this index rather than the key's label.
		/// </summary>
		PlayerAction[] keysNumber;

		public event Action OldOnBack;
		public event Action OnUse;
		public event Action OnApply;
		public event Action OnSpace;

		public event Action<Direction4> OnMove;
		public event Action<Direction4> OnMoveUpdate;
		public event Action<int> OnNumberKey;
		
		public static event Action OnAction1;
		public static event Action OnAction2;
		public static event Action OnBack;
		public static event Action OnInventory;
		public static event Action OnQuests;
		public static event Action OnAddition;
		public static event Action OnMoveUp;
		public static event Action OnMoveDown;
		
		/// <summary>
		/// Routes an add or remove to the static event that matches the key. Any other key value
		/// changes nothing. Because the events are static, handlers stay attached across instances
		/// until they are removed with isSubscribe set to false.
		/// </summary>
		public static void SubscribeAction(Action action, InterfaceActionKey key, bool isSubscribe = true)
		{
			switch (key)
			{
				case InterfaceActionKey.Action1:
					if(isSubscribe)
						OnAction1 += action;
					else
						OnAction1 -= action;
					break;
				case InterfaceActionKey.Action2:
					if(isSubscribe)
						OnAction2 += action;
					else
						OnAction2 -= action;
					break;
				case InterfaceActionKey.Back:
					if(isSubscribe)
						OnBack += action;
					else
						OnBack -= action;
					break;
				case InterfaceActionKey.Addition:
					if(isSubscribe)
						OnAddition += action;
					else
						OnAddition -= action;
					break;
				case InterfaceActionKey.Inventory:
					if(isSubscribe)
						OnInventory += action;
					else
						OnInventory -= action;
					break;
				case InterfaceActionKey.Quests:
					if(isSubscribe)
						OnQuests += action;
					else
						OnQuests -= action;
					break;
				case InterfaceActionKey.MoveUp:
					if(isSubscribe)
						OnMoveUp += action;
					else
						OnMoveUp -= action;
					break;
				case InterfaceActionKey.MoveDown:
					if(isSubscribe)
						OnMoveDown += action;
					else
						OnMoveDown -= action;
					break;
			}
		}
		
		public InterfaceActionsKeys() 
		{
			moveLeft = CreatePlayerAction( "MoveLeft" );
			moveUp = CreatePlayerAction( "MoveUp" );
			moveRight = CreatePlayerAction( "MoveRight" );
			moveDown = CreatePlayerAction( "MoveDown" );
			move = CreateTwoAxisPlayerAction( moveLeft, moveRight, moveDown, moveUp );
			back = CreatePlayerAction( "Back" );
			action1 = CreatePlayerAction( "Use" );
			action2 = CreatePlayerAction( "Apply" );
			addition = CreatePlayerAction( "Space" );
			inventoryAction = CreatePlayerAction("Inventory");
			questsAction = CreatePlayerAction("Quests");

			key1 = CreatePlayerAction("Key1");
			key2 = CreatePlayerAction("Key2");
			key3 = CreatePlayerAction("Key3");
			key4 = CreatePlayerAction("Key4");

			// Each direction gets two keys plus the left stick, the d-pad and the right stick, and
			// all of these feed the combined move action.
			moveLeft.AddDefaultBinding( Key.A );
			moveLeft.AddDefaultBinding( Key.LeftArrow );
			moveUp.AddDefaultBinding( Key.W );
			moveUp.AddDefaultBinding( Key.UpArrow );
			moveRight.AddDefaultBinding( Key.D );
			moveRight.AddDefaultBinding( Key.RightArrow );
			moveDown.AddDefaultBinding( Key.S );
			moveDown.AddDefaultBinding( Key.DownArrow );

			moveLeft.AddDefaultBinding( InputControlType.LeftStickLeft );
			moveRight.AddDefaultBinding( InputControlType.LeftStickRight );
			moveUp.AddDefaultBinding( InputControlType.LeftStickUp );
			moveDown.AddDefaultBinding( InputControlType.LeftStickDown );

			moveLeft.AddDefaultBinding( InputControlType.DPadLeft );
			moveRight.AddDefaultBinding( InputControlType.DPadRight );
			moveUp.AddDefaultBinding( InputControlType.DPadUp );
			moveDown.AddDefaultBinding( InputControlType.DPadDown );

			moveLeft.AddDefaultBinding( InputControlType.RightStickLeft );
			moveRight.AddDefaultBinding( InputControlType.RightStickRight );
			moveUp.AddDefaultBinding( InputControlType.RightStickUp );
			moveDown.AddDefaultBinding( InputControlType.RightStickDown );
			
			move = CreateTwoAxisPlayerAction( moveLeft, moveRight, moveDown, moveUp );
			// Inventory and quests get keyboard bindings only. Back, action1, action2 and addition
			// each get one key and one gamepad button.
			back.AddDefaultBinding( Key.Escape );
			back.AddDefaultBinding( InputControlType.Action2 );

			inventoryAction.AddDefaultBinding( Key.I );
			questsAction.AddDefaultBinding( Key.J );
			
			action1.AddDefaultBinding( Key.E );
			action1.AddDefaultBinding( InputControlType.Action1 );
			action2.AddDefaultBinding( Key.Return );
			action2.AddDefaultBinding( InputControlType.Action3 );
			addition.AddDefaultBinding( Key.Q );
			addition.AddDefaultBinding( InputControlType.Action4 );

			key1.AddDefaultBinding(Key.Key1);
			key2.AddDefaultBinding(Key.Key2);
			key3.AddDefaultBinding(Key.Key3);
			key4.AddDefaultBinding(Key.Key4);
			
			// The array is built after the actions exist, so it holds the created objects, and its
			// order fixes the number passed to OnNumberKey.
			keysNumber = new PlayerAction[] {key1, key2, key3, key4};
		}

		/// <summary>
		/// Movement, buttons and number keys are read in that order, so one frame's presses can
		/// raise events from all three groups.
		/// </summary>
		public void Update() {
			UpdateMove();
			UpdateCommonAction();
			UpdateNumberKey();
		}

		void UpdateMove() {
			// OnMove fires only on the frame move first becomes pressed, with a direction derived
			// from its axes through AngleHelper.
			if (move.WasPressed && OnMove != null) {
				OnMove(AngleHelper.Axes2Direction(move.X, move.Y));
			}

			// On that first frame OnMoveUpdate receives None instead of a direction, and only
			// later held frames get the axis direction. A press held for a single frame therefore
			// reports only None.
			if (move.WasPressed && OnMoveUpdate != null) {
				OnMoveUpdate(Direction4.None);
			} else if (move.IsPressed && OnMoveUpdate != null) {
				OnMoveUpdate(AngleHelper.Axes2Direction(move.X, move.Y));
			}
		}

		void UpdateCommonAction() {
			// Each event fires only on the frame its action is first pressed. Back raises
			// OldOnBack and then the static OnBack, and action1 raises OnUse and later OnAction1,
			// so subscribers to both receive the same press.
			if (OldOnBack != null && back.WasPressed) OldOnBack();
			if (OnUse != null && action1.WasPressed) OnUse();
			if (OnApply != null && action2.WasPressed) OnApply();
			if (OnSpace != null && addition.WasPressed) OnSpace();
			if (OnBack != null && back.WasPressed) OnBack();
			if (OnInventory != null && inventoryAction.WasPressed) OnInventory();
			if (OnQuests != null && questsAction.WasPressed) OnQuests();
			if (OnAction1 != null && action1.WasPressed) OnAction1();
			if (OnAction2 != null && action2.WasPressed) OnAction2();
			if (OnAddition != null && addition.WasPressed) OnAddition();
			if (OnMoveUp != null && moveUp.WasPressed) OnMoveUp();
			if (OnMoveDown != null && moveDown.WasPressed) OnMoveDown();
			
		}

		void UpdateNumberKey() {
			// With no subscribers the keys are not read at all. When several number keys are
			// pressed in one frame, only the lowest index is reported; for example, Key2 and Key4
			// together yield 1.
			if (OnNumberKey == null) return;
			for (int i = 0; i < keysNumber.Length; i++) {
				if (keysNumber[i].WasPressed) {
					OnNumberKey(i);
					break;
				}
			}
		}

		/// <summary>
		/// Maps four description input types to their actions, and any other value returns null.
		/// </summary>
		public PlayerAction GetPlayerActionOfType(ActionDescriptionInputType key) {
			switch (key) {
				case ActionDescriptionInputType.Action1: return action1;
				case ActionDescriptionInputType.Back: return back;
				case ActionDescriptionInputType.Addition: return addition;
				case ActionDescriptionInputType.Action2: return action2;
				default: return null;
			}
		}
	}
}
