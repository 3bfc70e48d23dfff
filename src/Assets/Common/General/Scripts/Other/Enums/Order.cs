/*
 * Serializable selection order: random, in sequence, or one from a set.
 */
using System;

[Serializable]
public enum Order
{
    Random,
    Sequence,
    OneFrom
}
