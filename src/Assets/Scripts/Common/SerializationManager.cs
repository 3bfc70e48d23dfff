/*
 * An empty MonoBehaviour that declares no fields, methods or callbacks.
 */
using InventorySystem;
using UnityEngine;

public class SerializationManager : MonoBehaviour
{
}
