/*
 * Shows several SkeletonAnimation components as one animated object. Only the skeleton that owns
 * the animation being played is kept active. Initialize, run from Awake, maps every animation by
 * name and to its owning skeleton, and routes each skeleton's event and end callbacks through this
 * class's Event and End. SetAnimation finds the owning skeleton, switches to it, mirrors it by
 * negative X scale and starts the track at once. Track helpers, color and attachment queries all
 * act on whichever skeleton is current.
 */
using Spine;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;

public abstract class MultiSkeletonAnimationBase : MonoBehaviour, IHasSkeletonDataAsset
{
    public List<SkeletonAnimation> skeletonAnimations = new List<SkeletonAnimation>();
    public string initialAnimation;
    public bool initialLoop;

    public event System.Action<TrackEntry, Spine.Event> Event;
    public event System.Action<TrackEntry> End;

    protected Color currentColor = Color.white;

    /// <summary>
    /// If two skeletons have an animation with the same name, the one later in skeletonAnimations
    /// wins.
    /// </summary>
    protected readonly Dictionary<string, Spine.Animation> animationNameTable = new Dictionary<string, Spine.Animation>();
    protected readonly Dictionary<Spine.Animation, SkeletonAnimation> animationSkeletonTable = new Dictionary<Spine.Animation, SkeletonAnimation>();

    public Dictionary<Spine.Animation, SkeletonAnimation> AnimationSkeletonTable { get { return animationSkeletonTable; } }
    public Dictionary<string, Spine.Animation> AnimationNameTable { get { return animationNameTable; } }
    public SkeletonAnimation CurrentSkeletonAnimation => currentSkeletonAnimation;

    public Spine.Skeleton Skeleton { get { return currentSkeletonAnimation.Skeleton; } }
    public virtual SkeletonDataAsset SkeletonDataAsset { get { return currentSkeletonAnimation.skeletonDataAsset; } }
    public string AnimationName { get { return currentSkeletonAnimation.AnimationName; } }
    public Renderer Renderer => currentSkeletonAnimation.GetComponent<Renderer>();
    public bool CurrentFlip { get; protected set; }

    /// <summary>
    /// The color is kept in a field so that SetActiveSkeleton can apply it again whenever the
    /// active skeleton changes.
    /// </summary>
    public Color CurrentColor
    {
        get { return currentColor; }
        set
        {
            currentColor = value;
            currentSkeletonAnimation.Skeleton.SetColor(currentColor);
        }
    }

    protected SkeletonAnimation currentSkeletonAnimation;

    protected MultiSkeletonAnimationBase() { }

    void Awake()
    {
        Initialize(false);
    }

    public virtual void Initialize(bool overwrite)
    {
        // The tables are emptied first so that a second Initialize does not keep entries from
        // skeletons that have since been removed.
        Clear();

        var nameTable = animationNameTable;
        var skeletonTable = animationSkeletonTable;

        foreach (var sa in skeletonAnimations)
        {
            sa.Initialize(false);
            sa.AnimationState.Event += InvokeAnimationEvent;
            sa.AnimationState.End += InvokeAnimationEnd;
            foreach (var a in sa.Skeleton.Data.Animations)
            {
                nameTable[a.Name] = a;
                skeletonTable[a] = sa;
            }
        }

        // At least one skeleton must be listed, and the first one starts as the active skeleton.
        SetActiveSkeleton(skeletonAnimations[0]);
        // If initialAnimation is not found, SetAnimation returns null and nothing plays.
        SetAnimation(AnimationBlendLayer.Base, initialAnimation, initialLoop, false);
    }

    protected virtual void Clear()
    {
        animationNameTable.Clear();
        animationSkeletonTable.Clear();
    }

    protected void SetActiveSkeleton(SkeletonAnimation skeletonAnimation)
    {
        // Tracks are cleared on a newly chosen skeleton so that it does not resume animations from
        // before it was hidden.
        if(skeletonAnimation != currentSkeletonAnimation)
        {
            skeletonAnimation.AnimationState.ClearTracks();
        }
        foreach (var sa in skeletonAnimations)
            sa.gameObject.SetActive(sa == skeletonAnimation);
        currentSkeletonAnimation = skeletonAnimation;
        currentSkeletonAnimation.Skeleton.SetColor(currentColor);
    }

    protected Spine.Animation FindAnimation(string animationName)
    {
        Spine.Animation anim;
        // A missing name leaves anim null. A null name makes the Dictionary throw.
        animationNameTable.TryGetValue(animationName, out anim);
        return anim;
    }

    public TrackEntry SetAnimation(AnimationBlendLayer track, string animationName, bool loop, bool flip, bool clearOnComplete = false)
    {
        return SetAnimation((int)track, FindAnimation(animationName), loop, flip, clearOnComplete);
    }

    public TrackEntry SetAnimation(AnimationBlendLayer track, Spine.Animation anim, bool loop, bool flip, bool clear = false)
    {
        return SetAnimation((int)track, anim, loop, flip, clear);
    }

    public TrackEntry SetAnimation(int trackIndex, Spine.Animation animation, bool loop, bool flip, bool clear)
    {
        if (animation == null)
            return null;

        // The flip is recorded even when no owning skeleton is found.
        CurrentFlip = flip;

        SkeletonAnimation skeletonAnimation;
        animationSkeletonTable.TryGetValue(animation, out skeletonAnimation);

        if (skeletonAnimation != null)
        {
            // A ScaleX of -1 mirrors the skeleton horizontally. It is set before the switch so the
            // new skeleton shows the right facing from the start.
            skeletonAnimation.Skeleton.ScaleX = flip ? -1 : 1;
            SetActiveSkeleton(skeletonAnimation);
            // Returning to the setup pose keeps bones keyed by the previous animation from
            // carrying over.
            skeletonAnimation.skeleton.SetToSetupPose();
            var trackEntry = skeletonAnimation.state.SetAnimation(trackIndex, animation, loop);
            if (clear)
            {
                // Queues an empty animation with no mix, so the track clears once this animation
                // finishes.
                skeletonAnimation.state.AddEmptyAnimation(trackIndex, 0, 0);
            }

            // A zero-time update applies the new pose this frame instead of on the next tick.
            skeletonAnimation.Update(0);
            return trackEntry;
        }
        else
        {
            return null;
        }
    }

    public void SetEmptyAnimation(AnimationBlendLayer trackIndex, float mixDuration)
    {
        currentSkeletonAnimation.state.SetEmptyAnimation((int)trackIndex, mixDuration);
    }

    public void SetEmptyAnimation(int trackIndex, float mixDuration)
    {
        currentSkeletonAnimation.state.SetEmptyAnimation(trackIndex, mixDuration);
    }

    public void AddEmptyAnimation(AnimationBlendLayer trackIndex, float mixDuration, float delay)
    {
        currentSkeletonAnimation.state.AddEmptyAnimation((int)trackIndex, mixDuration, delay);
    }

    public void AddEmptyAnimation(int trackIndex, float mixDuration, float delay)
    {
        currentSkeletonAnimation.state.AddEmptyAnimation(trackIndex, mixDuration, delay);
    }

    public void ClearAnimation(int trackIndex)
    {
        currentSkeletonAnimation.state.ClearTrack(trackIndex);
    }

    public void ClearAnimation(AnimationBlendLayer track)
    {
        currentSkeletonAnimation.state.ClearTrack((int)track);
    }

    public TrackEntry GetCurrentAtTrack(int trackIndex)
    {
        return currentSkeletonAnimation.state.GetCurrent(trackIndex);
    }

    public TrackEntry GetCurrentAtTrack(AnimationBlendLayer track)
    {
        return GetCurrentAtTrack((int)track);
    }

    protected void InvokeAnimationEvent(TrackEntry trackEntry, Spine.Event e)
    {
        Event?.Invoke(trackEntry, e);
    }

    protected void InvokeAnimationEnd(TrackEntry trackEntry)
    {
        End?.Invoke(trackEntry);
    }

    public Vector3 GetPointAttachmentPosition(string slotName, string attachName)
    {
        // A missing slot or attachment logs a warning and returns Vector3.zero, which callers
        // cannot tell apart from a real origin.
        Slot slot = currentSkeletonAnimation.Skeleton.FindSlot(slotName);
        if (slot == null)
        {
            Debug.LogWarning("Slot " + slotName + " not found in skeleton " + currentSkeletonAnimation.name);
            return Vector3.zero;
        }
        var point = currentSkeletonAnimation.Skeleton.GetAttachment(slotName, attachName) as PointAttachment;
        if (point == null)
        {
            Debug.LogWarning("Attach " + attachName + " not found in skeleton " + currentSkeletonAnimation.name);
            return Vector3.zero;
        }
        return point.GetWorldPosition(slot, currentSkeletonAnimation.transform);
    }

    /// <summary>
    /// Turns renderers back on for every skeleton, including inactive ones.
    /// </summary>
    public void ResetRenderers()
    {
        foreach(var a in skeletonAnimations)
        {
            a.GetComponent<Renderer>().enabled = true;
        }
    }
}
