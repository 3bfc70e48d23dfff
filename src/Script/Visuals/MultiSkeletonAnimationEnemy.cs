/*
 * An enemy variant that maps state and direction pairs to animation names set in the inspector.
 * Initialize builds the name and skeleton tables as the base class does, but subscribes only to
 * animation events, not End, and then resolves every named entry into a two-dimensional array.
 * SetAnimation(state, dir) picks the animation, flips it when the direction is in the left
 * semicircle, and plays it on track 0.
 */
using Spine;
using Spine.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;

public class MultiSkeletonAnimationEnemy : MultiSkeletonAnimationBase
{
    public SkeletonDataAsset skAsset;
    public Direction8 deathDirection = Direction8.Down;
    public List<AnimationDirection> directions = new List<AnimationDirection>();

    private Spine.Animation[,] cachedAnims; //[AnimationStateName, Direction8]
    private bool cached = false;

    public override SkeletonDataAsset SkeletonDataAsset { get { return skAsset; } }

    public override void Initialize(bool overwrite)
    {
        Clear();

        // Cache must fill the name and skeleton tables before the SetAnimation calls below, which
        // depend on them.
        Cache();

        SetActiveSkeleton(skeletonAnimations[0]);
        SetAnimation(AnimationBlendLayer.Base, initialAnimation, initialLoop, false);
    }

    private void Cache()
    {
        var nameTable = animationNameTable;
        var skeletonTable = animationSkeletonTable;

        foreach (var sa in skeletonAnimations)
        {
            sa.Initialize(false);
            sa.AnimationState.Event += InvokeAnimationEvent;
            foreach (var a in sa.Skeleton.Data.Animations)
            {
                nameTable[a.Name] = a;
                skeletonTable[a] = sa;
            }
        }

        var lState = Enum.GetValues(typeof(AnimationStateName)).Length;
        var lDirection = Enum.GetValues(typeof(Direction8)).Length;

        cachedAnims = new Spine.Animation[lState, lDirection];

        for (int i0 = 0; i0 < directions.Count; i0++)
        {
            AnimationDirection group = directions[i0];
            for (int i1 = 0; i1 < group.anims.Count; i1++)
            {
                AnimationNameState pair = group.anims[i1];

                int i = (int)group.direction;
                int j = (int)pair.state;

                // Names not found in any skeleton are stored as null and handled later by the
                // fallback.
                cachedAnims[j, i] = FindAnimation(pair.animation);
            }
        }

        cached = true;
    }

    private Spine.Animation GetAnimation(AnimationStateName state, Direction8 direction)
    {
        if (!cached) Cache();

        Spine.Animation anim = cachedAnims[(int)state, (int)direction];
        if (anim == null)
        {
            // A missing cell falls back to DownRight for the same state. That cell may also be
            // null, and then SetAnimation plays nothing.
            if (state != AnimationStateName.Idle || direction != Direction8.Up) Debug.LogWarning($"No animation for state {state} {direction}");
            return cachedAnims[(int)state, (int)Direction8.DownRight];
        }
        return anim;
    }

    public TrackEntry SetAnimation(AnimationStateName state, Direction8 dir, bool loop)
    {
        Spine.Animation anim = GetAnimation(state, dir);
        bool flip = AngleHelper.IsInLeftSemiCircle(dir);

        return SetAnimation(0, anim, loop, flip, false);
    }
}

[Serializable]
public class AnimationNameState
{
    [SpineAnimation]
    public string animation;
    public AnimationStateName state;
}

[Serializable]
public class AnimationDirection
{
    public Direction8 direction;
    public List<AnimationNameState> anims = new List<AnimationNameState>();
}
