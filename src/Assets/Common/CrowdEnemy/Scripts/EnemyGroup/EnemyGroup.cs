/*
 * Groups enemies and hands each member a position to move to. Add links an enemy to the group,
 * sets its role and subscribes ActivateGroup to its first-sight event, so one sighting flags every
 * member; Remove undoes this. Each point method finds the enemy's index among the living members,
 * rebuilt on every call, and spaces members by that index. When no point applies, the enemy's own
 * Center is returned with found false.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Enemies that fight together: a crowd around its leader, a ring around the player, or a guard of the leader.
/// The group hands each member its place to strike, shoot or heal from.
/// </summary>
public class EnemyGroup
{
    public EnemyGroupType type;
    /// <summary>
    /// May still hold dead members; Alive filters them out for the position math.
    /// </summary>
    public readonly List<UnitEnemy> members = new List<UnitEnemy>();

    private const float CrowdSpacing = 1.2f;
    private const float GuardRadius = 2f;

    public EnemyGroup(EnemyGroupType type)
    {
        this.type = type;
    }

    public UnitEnemy Leader
    {
        get
        {
            foreach (var m in members)
            {
                // The first living member with the Leader role, in list order; null when there is
                // none, which makes LeaderDefence and Crowd fall back to the enemy's own Center.
                if (m != null && !m.isDead && m.GroupRole == EnemyRoleInGroup.Leader) return m;
            }
            return null;
        }
    }

    public void Add(UnitEnemy enemy, EnemyRoleInGroup role = EnemyRoleInGroup.Common)
    {
        // Duplicates are ignored, so ActivateGroup is never subscribed twice for one enemy.
        if (enemy == null || members.Contains(enemy)) return;
        members.Add(enemy);
        enemy.Group = this;
        enemy.GroupRole = role;
        enemy.OnFirstSeenPlayer += ActivateGroup;
    }

    public void Remove(UnitEnemy enemy)
    {
        if (enemy == null || !members.Remove(enemy)) return;
        enemy.OnFirstSeenPlayer -= ActivateGroup;
        // Cleared only while the enemy still points here, so an enemy already moved to another
        // group keeps that group.
        if (enemy.Group == this) enemy.Group = null;
    }

    /// <summary>
    /// One member saw the player: the whole group sees him.
    /// </summary>
    public void ActivateGroup()
    {
        foreach (var m in members)
        {
            if (m != null) m.GroupActiveFlag = true;
        }
    }

    private List<UnitEnemy> Alive
    {
        get
        {
            var alive = new List<UnitEnemy>();
            foreach (var m in members)
            {
                if (m != null && !m.isDead) alive.Add(m);
            }
            return alive;
        }
    }

    public Vector3 GetMeleePointFor(UnitEnemy enemy, out bool found)
    {
        found = false;
        var alive = Alive;
        int index = alive.IndexOf(enemy);
        if (index < 0 || enemy.closestPlayer == null) return enemy.Center;

        Vector3 playerPos = enemy.closestPlayer.Center;
        var leader = Leader;

        switch (type)
        {
            case EnemyGroupType.Surround:
            {
                // Even spacing around the player: index 1 of 4 living members gets 90°, at 80% of
                // its melee range but at least 0.5.
                float angle = 360f * index / alive.Count;
                float radius = Mathf.Max(0.5f, enemy.meleeParams.AtkRange * 0.8f);
                found = true;
                return playerPos + AngleHelper.Rotate60x((Vector3)AngleHelper.GetPos(Vector2.zero, angle, radius));
            }
            case EnemyGroupType.LeaderDefence:
                if (leader != null && leader != enemy)
                {
                    float angle = 360f * index / alive.Count;
                    found = true;
                    return leader.Center + AngleHelper.Rotate60x((Vector3)AngleHelper.GetPos(Vector2.zero, angle, GuardRadius));
                }
                break;
            case EnemyGroupType.Crowd:
                if (leader != null && leader != enemy)
                {
                    // follow the leader toward the player, side by side
                    Vector2 toPlayer = ((Vector2)(playerPos - leader.Center)).normalized;
                    Vector2 side = new Vector2(-toPlayer.y, toPlayer.x);
                    // Members alternate sides and widen in pairs: index 0 gets 0, 1 gets -1.2, 2
                    // gets +1.2, 3 gets -2.4, because (index + 1) / 2 is integer division. The
                    // point is laid out around the player, not the leader, and the offset is
                    // halved below.
                    float offset = ((index % 2 == 0) ? 1 : -1) * CrowdSpacing * ((index + 1) / 2);
                    found = true;
                    return playerPos + AngleHelper.Rotate60x((Vector3)(side * offset * 0.5f));
                }
                break;
        }
        return enemy.Center;
    }

    public Vector3 GetShootingPointFor(UnitEnemy enemy, out bool found, out int sector)
    {
        found = false;
        sector = -1;
        var alive = Alive;
        int index = alive.IndexOf(enemy);
        if (index < 0 || enemy.closestPlayer == null || type != EnemyGroupType.Surround) return enemy.Center;

        // Spreads members over 16 sectors: with 4 alive, index 2 gives sector 8, so the angle is
        // 22.5 * 8 + 11.25 = 191.25°, the middle of that sector.
        sector = (index * 16 / Mathf.Max(1, alive.Count)) % 16;
        float angle = 22.5f * sector + 11.25f;
        float radius = Mathf.Max(enemy.rangedParameters.minShootRange, enemy.rangedParameters.AtkRange * 0.7f);
        Vector3 point = enemy.closestPlayer.Center.OnFloor() + AngleHelper.Rotate60x((Vector3)AngleHelper.GetPos(Vector2.zero, angle, radius));
        // An unwalkable point gives the enemy's Center with found false, but sector keeps the
        // value computed above.
        if (enemy.ParentRoom != null && !enemy.ParentRoom.IsPointWalkableFC(point, 1f))
        {
            return enemy.Center;
        }
        found = true;
        return point;
    }

    public Vector3 GetHealerPointFor(UnitEnemy enemy, out UnitEnemy target)
    {
        target = null;
        float lowest = float.MaxValue;
        foreach (var m in Alive)
        {
            // The healer skips itself and undamaged members and picks the lowest absolute health;
            // with no such member, target stays null and its own Center is returned.
            if (m == enemy || !m.IsDamaged) continue;
            float health = m.unitStatsManager.health.Value;
            if (health < lowest)
            {
                lowest = health;
                target = m;
            }
        }
        return target != null ? target.Center : enemy.Center;
    }
}
