using UnityEngine;
using System.Collections;
using Sounds;

public class WitchTeleportSpell : UnitState, ISpellIndex
{
    public int SpellIndex { get; set; }

    public WitchTeleportSpell(Witch player, LayerMask teleportObstaclesMask, LayerMask teleportDamageMask) : base()
    {
        this.player = player;
        this.changerState = player;
        this.teleportObstaclesMask = teleportObstaclesMask;
        this.teleportDamageMask = teleportDamageMask;
    }

    private Witch player = null;

    private bool isTeleporting = false;
    private bool isMoving = false;
    private Vector3 startPoint;
    private Vector3 finishPoint;
    private Vector3 directionVector;
    private float finalDistance = 0;
    private Coroutine teleportRoutine;
    LayerMask teleportObstaclesMask;
    LayerMask teleportDamageMask;
    private Vector3 up01 = -Physics.gravity.normalized * 0.1f;
    private bool debug = true;

    /// <summary>
    /// Blocked while a teleport is running or when the current spell input is another index; with
    /// too little energy it also sends the low-energy message every time it is queried.
    /// </summary>
    public override bool isCanTransition
    {
        get
        {
            bool isNotSpellPressed = SpellIndex != player.input.spell;
            if (isTeleporting || isNotSpellPressed) return false;
            if (player.playerStatsManager.energy.Value < player.teleportSpellEnergyCost)
            {
                LowEnergyMessage.Send();
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Witch teleport spell run as a unit state. Start picks the direction and plays the roll
    /// animation and effect. StartTeleport then finds the end point, applies effects to units along
    /// the path, hides the witch, makes her intangible and charges energy. Update slides her toward
    /// that point each frame, and a coroutine places her on it after distance divided by speed.
    /// Finish restores collider, gravity, visibility and vulnerability.
    /// </summary>
    public override void Start()
    {
        isTeleporting = true;

        bool isMoving = player.IsMoving;

        // A moving witch teleports along her input and a still one along her facing direction;
        // facing is set from the vector before it is rotated.
        directionVector = isMoving
         ? player.input.moveVector
         : AngleHelper.Direction8ToVector(player.FaceDirection);

        Direction8 newDirection = AngleHelper.Vector2Direction8(directionVector);
        directionVector = AngleHelper.Rotate60x(directionVector);
        player.SetFaceDirection(newDirection);

        player.SetAnimationMainState(AnimationStateName.Roll);
        player.InvokeSpellStartedEvents(SpellIndex);

        Animator teleportEff = ZoneManager.Instance.ZoneObjectPool.GetObject(player.teleportEffPrefab).GetComponent<Animator>();
        teleportEff.transform.position = player.VisualCenter;
        teleportEff.SetBool("Out", false);
        StartTeleport();
    }

    public override void Update()
    {
        if (!isTeleporting)
        {
            CheckChangeState();
            return;
        }
        if (isMoving) Move();
    }

    public override void Finish()
    {
        isTeleporting = false;
        isMoving = false;

        player.capsule.enabled = true;
        player.body.useGravity = true;
        player.SetInvulnerability(false);
        player.tatooController.SetColor(player.teleportSpellTatooColor);
        player.Renderer.enabled = true;
        player.shadow.enabled = true;
        player.teleTrackVFXObj.SetActive(false);
        player.InvokeOnRollEndEvents();
        player.isKillsParasites = false;

        // Stops the placement timer if the state is left before it fires, so the coroutine cannot
        // move the witch afterwards.
        if (teleportRoutine != null) player.StopCoroutine(teleportRoutine);
    }

    private void SetPosition(Vector3 position)
    {
        player.transform.position = position;
    }

    private void StartTeleport()
    {
        Room room = ZoneManager.Instance.actualLocation as Room;
        // Outside a Room the teleport just ends and no energy is charged, so the next Update goes
        // straight to the linked-state check.
        if (room == null) { OnTeleportEnd(); return; }
        isMoving = true;
        startPoint = player.Center;

        finalDistance = player.teleportDistance;
        TeleportCalculator calculator = new TeleportCalculator(room, startPoint, directionVector, finalDistance, player.capsule.radius, teleportObstaclesMask, TeleportMode.Teleport, up01, debug);
        // finalDistance is overwritten with the distance the calculator returns, and that value
        // then sets both the damage sweep length and the timer.
        finishPoint = calculator.CalculateFinishPoint(out finalDistance);

        if (debug) Debug.DrawLine(startPoint, finishPoint, Color.green, 20);

        SetDamage(startPoint, directionVector, finalDistance);
        OnTeleport();
        player.body.useGravity = false;
        player.capsule.enabled = false;
        player.SetInvulnerability(true);
        player.playerStatsManager.AddStatValue(UnitStat.Energy, -player.teleportSpellEnergyCost);
        // Timer length equals travel time, for example 6 units at speed 12 gives 0.5 s; the
        // coroutine then sets the witch exactly on finishPoint.
        float timeout = finalDistance / player.teleportSpeed;
        player.teleTrackVFXObj.SetActive(true);
        teleportRoutine = player.StartCoroutine(TeleportTimer(timeout));
        player.KillAllParasites();
        player.isKillsParasites = true;
        player.InvokeOnRollBeginEvents();
        player.unitSfx.PlaySound(player.teleportSpellSound, Sounds.PlaybackType.Single, Sounds.AudioType.SFX);
    }

    private void OnTeleport()
    {
        player.Renderer.enabled = false;
        player.shadow.enabled = false;
    }

    private void OnTeleportEnd()
    {
        isTeleporting = false;
        isMoving = false;
    }

    private IEnumerator TeleportTimer(float teleportTime)
    {
        yield return new WaitForSeconds(teleportTime);
        SetPosition(finishPoint);
        OnTeleportEnd();
    }

    private void Move()
    {
        SetPosition(Vector3.MoveTowards(player.Center, finishPoint, player.teleportSpeed * Time.deltaTime));
    }

    /// <summary>
    /// Sweeps a sphere of the capsule radius along the path and applies every teleport effect once
    /// per hit game object. Units are found directly or through AdditionalDamageCollider, and the
    /// witch's own colliders are skipped.
    /// </summary>
    private void SetDamage(Vector3 start, Vector3 dir, float dist)
    {
        RaycastHit[] hits = Physics.SphereCastAll(start, player.capsule.radius, dir, dist, teleportDamageMask);
        int[] ids = new int[hits.Length];
        // Starts at -1 so the first id is written at index 0; it marks the last filled slot passed
        // to the duplicate check.
        int idsCount = -1;

        foreach (var hit in hits)
        {
            Collider collider = hit.collider;
            int colliderInstanceId = collider.gameObject.GetInstanceID();

            if (ArrayHelper.Contains(ids, colliderInstanceId, idsCount)) continue;
            ids[++idsCount] = colliderInstanceId;

            Unit unit = collider.gameObject.GetComponent<Unit>();

            if (unit == null)
            {
                AdditionalDamageCollider additionalCollider =
                 collider.gameObject.GetComponent<AdditionalDamageCollider>();

                if (additionalCollider == null) continue;
                unit = additionalCollider.unit;
            }

            if (unit == null) continue;
            if (player.IsColliderOwner(collider)) continue;

            foreach (var eff in player.teleportEffects)
            {
                // Hits that already overlap the sphere at the start report zero distance and a
                // zero point, so the effect is placed at the start position instead.
                unit.SetEffect(eff.effectFactory.GetEffect(EffectVisualLevel.Hight), hit.distance <= 0f && hit.point == Vector3.zero ? start : hit.point);
            }
        }
    }
}
