/*
 * Serializable record of one upgrade's id and its open and completed flags.
 */
using System;

[Serializable]
public class UpgradeData
{
    public string id;
    public bool isOpen;
    public bool isCompleted;
}
