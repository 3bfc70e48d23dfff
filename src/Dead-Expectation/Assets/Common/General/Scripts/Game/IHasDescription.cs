/*
 * Contract exposing one read-only description string.
 */
using UnityEngine;

public interface IHasDescription
{
    string Description { get; }
}
