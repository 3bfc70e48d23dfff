/*
 * Once the game reports successful initialization, sets the sibling InControl input module's
 * submit action to the interface action1.
 */
using InControl;
using UnityEngine;

[RequireComponent(typeof(InControlInputModule))]
public class InputModuleActionAdapter : MonoBehaviour
{
	private void Start()
	{
		if (GameInitializer.isInitialized)
		{
			Init();
		}
		else
		{
			GameInitializer.OnGameInitializationSuccessful += Init;
		}
	}

	private void Init()
	{
		// Init removes itself from the event, so a later success event does not run it again.
		GameInitializer.OnGameInitializationSuccessful -= Init;
		InControlInputModule component = GetComponent<InControlInputModule>();
		if (component != null)
		{
			component.SubmitAction = GlobalInputManager.InterfaceActions.action1;
		}
	}
}
