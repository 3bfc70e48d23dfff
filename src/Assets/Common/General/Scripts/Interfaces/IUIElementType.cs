/*
 * Tags UI elements with one of four element types through a read-only property.
 */
using UnityEngine;

public enum UIElementTypes{
   ItemSlot,
   World,
   UIBackground,
   Storage
}

public interface IUIElementType
{
   UIElementTypes elementType { get; }
}
