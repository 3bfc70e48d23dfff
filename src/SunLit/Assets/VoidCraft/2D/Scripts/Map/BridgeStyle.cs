/*
 * Asset holding the prefabs BridgeBuilder places: cycled two-tile sections, one-tile pieces for
 * odd lengths, and four corner pieces.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Zone/Bridge Style")]
public class BridgeStyle : ScriptableObject
{
    [Header("Секции")]
    [Tooltip("Двутайловые горизонтальные секции")]
    public GameObject[] sH;
    [Tooltip("Двутайловые вертикальные секции")]
    public GameObject[] sV;

    [Tooltip("Однотайловые горизонтальные секции")]
    public GameObject hsH;
    [Tooltip("Однотайловые вертикальные секции")]
    public GameObject hsV;

    [Header("Углы")]
    public GameObject cUR;
    public GameObject cUL;
    public GameObject cDR;
    public GameObject cDL;
}
