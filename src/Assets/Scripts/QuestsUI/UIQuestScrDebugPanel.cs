/*
 * Write-only properties that prefix each value with a fixed label and put it into the matching
 * text field; UIQuestScreen assigns all four whenever a quest entry is selected.
 */
using TMPro;
using UnityEngine;

public class UIQuestScrDebugPanel : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI lineName;
    [SerializeField]
    private TextMeshProUGUI questName;
    [SerializeField]
    private TextMeshProUGUI nameLocId;
    [SerializeField]
    private TextMeshProUGUI descLocId;

    /// <summary>
    /// Setters only: each assignment replaces the label's whole text, and the value cannot be read
    /// back.
    /// </summary>
    public string LineName 
    { 
        set 
        { 
            lineName.text = "Quest Line Name: " + value; 
        } 
    }
    public string QuestName
    {
        set 
        {
            questName.text = "Name: " + value;
        }
    }

    public string NameLocId
    {
        set 
        { 
            nameLocId.text = "Name Loc ID: " + value;
        } 
    }
    public string DescLocId 
    { 
        set 
        { 
            descLocId.text = "Descr Loc ID: " + value;
        } 
    }
}
