/*
 * Contract exposing one read-only descriptive text string to callers.
 */
using UnityEngine;
using UnityEngine.UI;

public interface IGetDescriptionalText
{
    string getDescriptionalText { get; }
}
