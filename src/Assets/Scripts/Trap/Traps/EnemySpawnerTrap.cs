/*
 * Spawns enemies around itself once, when a collider on one of the activateLayer layers enters its
 * trigger. Execute fires onActivated and then plays the Spine activation animation, splashes,
 * ground stains and sound through StartAnimActivated. StartAnimActivated also resolves the current
 * Room into actualRoom, which Execute needs before it can spawn anything. If the linked
 * RoomProperty is destroyed first, only the animation and effects play, and spawned blocks any
 * later trigger activation. Each summon group rolls separately, and each passing group adds one
 * weighted pick to the spawn list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class EnemySpawnerTrap : MonoBehaviour, IHasSkeletonDataAsset
{
    public List<GameObjectGroup> unitsToSummon = new List<GameObjectGroup>();

    #region Unit Dead Enemy Trap

    public SkeletonDataAsset skAsset;
    /// <summary>
    /// Exposes skAsset to satisfy IHasSkeletonDataAsset.
    /// </summary>
    public SkeletonDataAsset SkeletonDataAsset
    {
        get
        {
            return this.skAsset;
        }
    }

    public SkeletonAnimation skAnim;
    [SpineAnimation]
    public string activateAnim;
    public AudioClip[] activateSounds;

    public LayerMask activateLayer;
    public float radius;

    public FXEventSystem vfx;
    public UnitSFX sfx;

    #endregion

    /// <summary>
    /// Created in Start, so spawning relies on Start having run.
    /// </summary>
    private ThreadRandom random;

    public RoomProperty unit;

    public UnityEngine.Events.UnityEvent onActivated;

    bool spawned;

    private Room actualRoom;

    void Awake()
    {

    }

    void Start()
    {
        random = new ThreadRandom();
        if (unit != null)
        {
            unit.OnDestroy += Unit_OnDie;
        }
    }

    private void Unit_OnDie()
    {
        StartAnimActivated();
        spawned = true;
    }

    void OnTriggerEnter(Collider other)
    {
        // The mask is unchanged by OR-ing the collider's layer bit only if that bit was already
        // set: layer 8 adds 256, so it matches only masks containing 256.
        if (!spawned && activateLayer == (activateLayer.value | (1 << other.gameObject.layer)))
        {
            Execute(gameObject.transform.position);
        }
    }

    void StartAnimActivated()
    {
        skAnim.AnimationState.SetAnimation(0, activateAnim, false);
        // actualRoom is shared with Execute; outside a Room the effects are skipped and Execute
        // spawns nothing.
        actualRoom = ZoneManager.Instance?.actualLocation as Room;
        if (actualRoom == null)
        {
            return;
        }

        if (vfx != null)
        {
            // Five splashes and five ground stains, each offset up to 0.2 units from the trap in X
            // and Y.
            for (int i = 0; i < 5; i++)
            {
                vfx.ShowHitSplash(
                    (Vector3)((Vector2)gameObject.transform.position + UnityEngine.Random.insideUnitCircle * 0.2f));
                vfx.ShowGroundStain(
                    (Vector2)gameObject.transform.position + random.insideUnitCircle * 0.2f,
                     actualRoom);
            }
        }

        if (sfx != null)
        {
            sfx.PlaySound(this.activateSounds, Sounds.PlaybackType.Single, Sounds.AudioType.SFX);
        }
    }

    public void Execute(Vector3 c)
    {
        onActivated?.Invoke();
        StartAnimActivated();

        spawned = true;

        // Depends on StartAnimActivated having just set actualRoom.
        if (actualRoom == null)
        {
            return;
        }

        GameObject[] objectsToSpawn = GetRandomObjects();
        foreach (var obj in objectsToSpawn)
        {
            // Each enemy gets its own random point within radius of c, passed through
            // AngleHelper.OnFloor.
            Vector3 position = AngleHelper.OnFloor((Vector2)c + UnityEngine.Random.insideUnitCircle * radius);
            SpawnObject(obj, position, actualRoom);
        }
    }

    private void SpawnObject(GameObject obj, Vector3 pos, Room room)
    {
        // Spawned under the room's EnemiesContainer; only objects with a UnitEnemy get a seeded
        // guid label and are added to the room's enemies.
        UnitEnemy enemy = UnityEngine.Object.Instantiate(obj, pos, Quaternion.identity, room.EnemiesContainer).GetComponent<UnitEnemy>();
        if (enemy != null)
        {
            room.AddGuidLabel(enemy.gameObject, random.SeededGuid().ToString(), true);
            room.AddEnemy(enemy);
        }
    }

    private GameObject[] GetRandomObjects()
    {
        List<GameObject> gameObjects = new List<GameObject>();
        foreach (var group in unitsToSummon)
        {
            // Each group's probability is compared against a roll between 0 and 100, so groups
            // pass independently of one another.
            if (random.Range(0, 100) < group.probability)
            {
                var gameObject = PercentHelper.GetRandomObject(group.items, random);
                if (gameObject == null)
                {
                    continue;
                }
                gameObjects.Add(gameObject);
            }
        
        }

        return gameObjects.ToArray();
    }
}
