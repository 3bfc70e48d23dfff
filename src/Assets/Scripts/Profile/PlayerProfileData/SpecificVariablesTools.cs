using System;

/// <summary>
/// Profile-specific variables: values that belong to one story profile and are saved with it.
/// </summary>
public static class SpecificVariablesTools
{
	[Serializable]
	public class SpecificVariables
	{
	}
}
