/*
 * Holds Spine skeletons for ranged weapon subtypes. Initialization waits for gameplay to be
 * initialized, subscribing to OnGamePlayIsInitialize if needed and removing that handler when it
 * fires. It then stores the player and hides every listed skeleton.
 */
using UnityEngine;
using System;
using Spine.Unity;
using System.Collections.Generic;

public class UISpineWeaponView : MonoBehaviour
{
    public List<UISpineGunsProps> guns = new List<UISpineGunsProps>();

    public bool withHands = false;

    UnitPlayer player;


    void Start()
    {
        if (GamePlayStateManager.Inst.isInitialized)
        {
            Init();
        }
        else
        {
            GamePlayStateManager.OnGamePlayIsInitialize += Init;
        }
    }

    void OnDisable()
    {
        Unsubscribe();
    }

    void Init()
    {
        GamePlayStateManager.OnGamePlayIsInitialize -= Init;
        player = PlayerManager.instancePlayer;

        Unsubscribe();
        Subscribe();

        RefreshSkin();
    }

    void RefreshSkin()
    {
         HideAll();
    }


    void HideAll()
    {
        foreach (var gunprop in guns)
        {
            gunprop.skeleton.gameObject.SetActive(false);
        }
    }

    void Subscribe()
    {
        
    }

    void Unsubscribe()
    {
        
    }
}

/// <summary>
/// Pairs a ranged weapon subtype with the skeleton graphic that displays it.
/// </summary>
[Serializable]
public class UISpineGunsProps
{
    public RangedWeaponSubtype subtype;
    public SkeletonGraphic skeleton;
}
