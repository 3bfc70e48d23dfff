/*
 * Component whose Start method is empty; it has no behaviour.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class AdjustPlayersCollider : MonoBehaviour
{
    void Start()
    {
        
    }
}
