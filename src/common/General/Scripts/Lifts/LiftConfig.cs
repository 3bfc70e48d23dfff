/*
 * Serializable lift identity: its id and the id it connects to.
 */
using System;
using UnityEngine;

[Serializable]
public struct LiftParams
{
    [Tooltip("Идентификатор лифта")]
    public string id;
    [Tooltip("Идентификатор лифта, с которым соединяет")]
    public string connectsTo;
}
