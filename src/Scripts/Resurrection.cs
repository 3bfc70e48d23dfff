/*
 * Runs the player's resurrection. It strips effects except the listed global ones, plays a
 * teleport animation and sound, and fades the screen to black. The fade callback picks a
 * destination: a random visited room without live monsters, or else the one listing the fewest
 * enemies. It then moves the player there, or to a fresh spot in the current room. Both paths fade
 * back in, and the final callback restores the battle UI, reruns room entry and finishes the
 * resurrection.
 */
using System;
using System.Linq;
using UnityEngine;
using Localization;


public class Resurrection : MonoBehaviour
{
    [SerializeField] private TeleportAnimationHelper ressurectAnimation;
    private UnitPlayer          player;
    private TeleportAnimationHelper animInstance = null;
    /// <summary>
    /// Offset above the player's position where the resurrection bubble text appears.
    /// </summary>
    private Vector3             UnitHeight       =  new Vector3(0, 0.6f, 0);
    private const     int       bubbleTextID     = 450;
    /// <summary>
    /// Parasite is the only global effect kept through resurrection.
    /// </summary>
    private readonly  GlobalEffectName[] keepEffects = { GlobalEffectName.Parasite };

    public void Execute()
    {
        player = PlayerManager.instancePlayer;

        var effectManager = player.GetEffectManager();
        effectManager.RemoveAllExceptGlobal();
        effectManager.RemoveGlobalEffectsExceptListed(keepEffects);
        
        animInstance = Instantiate(ressurectAnimation, player.Center, Quaternion.identity);
        // The animation's trigger event hides the player's renderer and shadow; its end event
        // destroys the animation instance.
        animInstance.animationTrigger += RemovePlayer;
        animInstance.animationEnd += RemoveEffect;
        player.unitSfx.PlaySound(player.resurrectSound, Sounds.PlaybackType.Single, Sounds.AudioType.SFX);

        // OnFadeIn is handed to this fade to black as its callback, and the room change happens
        // there.
        UIFade.Instance.FadeOut( Color.black, OnFadeIn );
    }

    void OnFadeIn()
    {
        Room curRoom = ZoneManager.Instance.actualLocation as Room;

        // Only rooms are handled; any other location ends the sequence here.
        if ( curRoom == null )
        {
            return;
        }

        var zoneCur  = ZoneManager.Instance;
        var roomCur  = curRoom;
        // roomDest stays the current room unless the load mode is Game and the catalog does not
        // hold exactly one room.
        var roomDest = curRoom;

        // Пытаемся найти комнату по случайному поиску без монстров
        if (ZoneManager.sceneLoadMode == GameplaySceneLoadMode.Game &&
            zoneCur.roomCatalog.Length != 1)
        {
            var visitedRooms = zoneCur.roomCatalog.Where(x => x.IsVisited).ToArray();

            if (visitedRooms.Length != 0)
            {
                // A room qualifies when its enemy list is empty or it has no live monsters. If
                // none qualify, the room with the fewest listed enemies wins; dead enemies still
                // in the list count, and ties go to catalog order because OrderBy is stable.
                var notMonsterRooms = visitedRooms.Where(x => x.enemyList.Count <= 0 || !x.IsLiveMonsters).ToArray();
                if (notMonsterRooms.Length != 0)
                    roomDest = notMonsterRooms[UnityEngine.Random.Range(0, notMonsterRooms.Count())];
                else
                    // Находим комнату с наименьшим количеством монстров
                    roomDest = visitedRooms.OrderBy(x => x.enemyList.Count).First();
            }
        }

        if ( roomDest == null )
        {
            roomDest = curRoom;
        }
        
        // A destination equal to the current room, including the fallbacks above, means
        // repositioning in place instead of switching rooms.
        if ( roomCur == roomDest )
        {
            TeleportingInCurrentRoom();
            return;
        }

        TeleportToRoom( roomDest );
    }
    
    /// <summary>
    /// The last step after fading back in: it restores the battle screen, reruns room entry,
    /// finishes the resurrection and shows the localized bubble text.
    /// </summary>
    void OnFadeOut()
    {
        UIScreenManager.Instance.Show( UIScreenName.Battle );
        ZoneManager.Instance.CallOnEnterRoom();
        player.ResurrectFinish();
        
        GameUIMessages.DisplayBubbleText(LocalizationManager.GetText(bubbleTextID), player.transform.position + UnitHeight, null);
    }
    
    private void RemovePlayer()
    {
        player.Renderer.enabled = false;
        player.shadow.enabled = false;
    }

    private void RemoveEffect()
    {
        Destroy(animInstance.gameObject);
    }

    private void TeleportToRoom(Room destRoom)
    {
        //Toggle last room and new room
        var zoneMgr = ZoneManager.Instance;
        // The old room is reached through actualLocation, so these calls must stay above the
        // reassignment.
        zoneMgr.actualLocation.HasPlayer = false;
        
        player.transform.SetParent(null);
        zoneMgr.actualLocation.Hide();
        zoneMgr.actualLocation.CheckComplete();

        zoneMgr.actualLocation = destRoom;
        destRoom.HasPlayer     = true;
        
        destRoom.Show();
        destRoom.RebuildNavMesh();
        destRoom.PrepareForPlayer(player);
        destRoom.IsVisited     = true;

        player.transform.SetParent(destRoom.transform);
        // A room without doors leaves the player at its current world position.
        if (destRoom.Doors.Length > 0)
        {
            player.transform.position = destRoom.GetRandIniPlayerPosFC(out var randDoorDirection);
            player.FaceDirection      = AngleHelper.Dir4toDir8(randDoorDirection);   
        }

        CameraManager.Instance.Init();
        CameraManager.Instance.HardFocusOnPoint(player.transform.position);
        CameraManager.Instance.FollowPlayer();
        UIDamageVignette.Inst.Clear();
        player.skeletAnim.ResetRenderers();

        UIFade.Instance.ChangeColor( Color.black );
        UIFade.Instance.FadeIn( OnFadeOut );

        GamePlayStateManager.Inst.EnableInput();
    }
    
    private void TeleportingInCurrentRoom()
    {
        Room curRoom = ZoneManager.Instance.actualLocation as Room;
        
        if ( curRoom == null )
        {
            return;
        }

        player.transform.position = curRoom.GetRandIniPlayerPosFC(out var randDoorDirection);
        player.FaceDirection      = AngleHelper.Dir4toDir8(randDoorDirection);
        
        CameraManager.Instance.SetBaseSize();
        
        //hard focus on player
        if (!CameraManager.Instance.isNotFollowToPlayer)
        {
            // Focus and follow are skipped when the camera is set not to follow the player.
            CameraManager.Instance.HardFocusOnPoint(player.transform.position);
            CameraManager.Instance.FollowPlayer();
        }
        UIDamageVignette.Inst.Clear();
        player.skeletAnim.ResetRenderers();

        UIFade.Instance.ChangeColor( Color.black );
        UIFade.Instance.FadeIn( OnFadeOut );

        GamePlayStateManager.Inst.EnableInput();
    }
}
