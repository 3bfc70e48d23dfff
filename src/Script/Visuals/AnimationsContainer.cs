/*
 * Resolves a Spine animation from state, direction, blend layer and weapon, using inspector-set
 * groups that are flattened into a four-dimensional array on first request. Cache walks each
 * direction group and each state pair, expands the pair's weapon mask into every subtype flag it
 * holds, and writes each layered animation into its cell. Later entries overwrite earlier ones.
 * AnimationClipOverrides is a list of clip pairs whose replacement clip can be read or set by the
 * original clip's name.
 */
using Spine;
using Spine.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;

public class AnimationClipOverrides : List<KeyValuePair<AnimationClip, AnimationClip>>
{
    public AnimationClipOverrides(int capacity) : base(capacity) { }

    public AnimationClip this[string name]
    {
        // With no match, Find returns a default pair, so the Value is null.
        get { return this.Find(x => x.Key.name.Equals(name)).Value; }
        set
        {
            int index = this.FindIndex(x => x.Key.name.Equals(name));
            // Setting an unknown name changes nothing and adds no new pair.
            if (index != -1)
                this[index] = new KeyValuePair<AnimationClip, AnimationClip>(this[index].Key, value);
        }
    }
}

public class AnimationsContainer : MonoBehaviour
{
    private Spine.Animation[,,,] cachedAnims;
    private bool cached = false;

    public Direction8 defaultDirection = Direction8.DownRight;
    public Direction8 deathDirection = Direction8.Down;

    public List<AnimationsGroup> directions = new List<AnimationsGroup>();

    public Spine.Animation GetAnimation(AnimationStateName state, Direction8 direction, RangedWeaponSubtype weapon, AnimationBlendLayer layer = AnimationBlendLayer.Base)
    {
        // The array is built only once, so edits to directions after the first lookup are not
        // seen.
        if (!cached) Cache();

        RangedWeaponSubtypeFlat wf = RangedSubType2Flat(weapon);
        Spine.Animation anim = cachedAnims[(int)state, (int)direction, (int)layer, (int)wf];
        if (anim == null)
        {
            // A missing Idle facing Up is expected and not logged. The fallback uses
            // defaultDirection for the same state, layer and weapon, and can itself be null.
            if (state != AnimationStateName.Idle || direction != Direction8.Up) Debug.LogWarning($"No animation for state {state} {direction}, {wf}");
            return cachedAnims[(int)state, (int)defaultDirection, (int)layer, (int)wf];
        }
        return anim;
    }

    private void Cache()
    {
        var lState = Enum.GetValues(typeof(AnimationStateName)).Length;
        var lDirection = Enum.GetValues(typeof(Direction8)).Length;
        var lLayers = Enum.GetValues(typeof(AnimationBlendLayer)).Length;
        // The weapon dimension is sized from the count of RangedWeaponSubtype values, but it is
        // indexed by RangedWeaponSubtypeFlat values.
        var lWeaponTypes = Enum.GetValues(typeof(RangedWeaponSubtype)).Length;

        cachedAnims = new Spine.Animation[lState, lDirection, lLayers, lWeaponTypes];

        for (int i0 = 0; i0 < directions.Count; i0++)
        {
            AnimationsGroup group = directions[i0];
            for (int i1 = 0; i1 < group.states.Count; i1++)
            {
                AnimationStatePair pair = group.states[i1];

                int idir = (int)group.dir;
                int istate = (int)pair.state;
                // With the default mask of -1, every subtype passes HasFlag, so one pair fills the
                // cells for every weapon.
                foreach (RangedWeaponSubtype subt in Enum.GetValues(typeof(RangedWeaponSubtype)))
                {
                    if (pair.weaponMask.HasFlag(subt))
                    {
                        RangedWeaponSubtypeFlat wsubt = RangedSubType2Flat(subt);
                        foreach (var anim in pair.layeredAnims)
                        {
                            int ilayer = (int)anim.layer;
                            cachedAnims[istate, idir, ilayer, (int)wsubt] = anim.anim;
                        }
                    }
                }
            }
        }

        cached = true;
    }

    private RangedWeaponSubtypeFlat RangedSubType2Flat(RangedWeaponSubtype type)
    {
        switch (type)
        {
            case RangedWeaponSubtype.Pistol: return RangedWeaponSubtypeFlat.Pistol;
            case RangedWeaponSubtype.Rifle: return RangedWeaponSubtypeFlat.Rifle;
            case RangedWeaponSubtype.Shotgun: return RangedWeaponSubtypeFlat.Shotgun;
            case RangedWeaponSubtype.Machinegun: return RangedWeaponSubtypeFlat.Machinegun;
            case RangedWeaponSubtype.Heavy: return RangedWeaponSubtypeFlat.Heavy;
        }

        // Any value not listed, such as combined flags, maps to Rifle.
        return RangedWeaponSubtypeFlat.Rifle;
    }

    /// <summary>
    /// Folds straight directions onto diagonals: Up goes to UpRight, Down and Left go to DownLeft,
    /// and Right goes to DownRight. Diagonals and None stay as they are.
    /// </summary>
    private Direction8 ClampDirection(Direction8 dir)
    {
        switch (dir)
        {
            case Direction8.None:
                return Direction8.None;
            case Direction8.Up:
                return Direction8.UpRight;
            case Direction8.Down:
                return Direction8.DownLeft;
            case Direction8.Left:
                return Direction8.DownLeft;
            case Direction8.Right:
                return Direction8.DownRight;
            case Direction8.UpRight:
                return Direction8.UpRight;
            case Direction8.DownRight:
                return Direction8.DownRight;
            case Direction8.DownLeft:
                return Direction8.DownLeft;
            case Direction8.UpLeft:
                return Direction8.UpLeft;
        }

        return Direction8.None;
    }
}

[Serializable]
public class AnimationsGroup
{
    public Direction8 dir;
    public List<AnimationStatePair> states = new List<AnimationStatePair>();
}

[Serializable]
public class AnimationStatePair
{
    public AnimationStateName state;
    public List<AnimationAssetLayerPair> layeredAnims;
    /// <summary>
    /// All bits are set, so by default the pair applies to every weapon subtype.
    /// </summary>
    public RangedWeaponSubtype weaponMask = (RangedWeaponSubtype)(-1);
}

[Serializable]
public class AnimationAssetLayerPair
{
    public AnimationReferenceAsset anim;
    public AnimationBlendLayer layer;
}
