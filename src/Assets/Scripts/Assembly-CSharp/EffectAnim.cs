/*
 * Plays a pooled sprite effect on a unit by swapping clips into a per-instance copy of its
 * animator controller. Initialize must run before SetClip, because it builds the override
 * controller and records the default clips. SetPosition attaches the effect to a unit. Update
 * keeps the effect's sorting in step with the unit's renderer and returns the object to the zone
 * pool when a non-looping clip finishes.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

public class EffectAnim : MonoBehaviour
{
    //Components
    public Animator anim;
    AnimatorOverrideController animOverrideController;
    AnimationClipOverrides clipOverrides;
    AnimationClip initialClip;
    AnimationClip loopClip;
    //Overrides
    string initialClipName, loopClipName;

    public void Initialize()
    {
        anim = GetComponent<Animator>();
        PrepareOverrideController();
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    public void RemoveAnim(ISpecialEffect effect)
    {
        ZoneManager.Instance.ZoneObjectPool.ReturnObject(gameObject);
    }

    private void PrepareOverrideController()
    {
        // Wrapping the shared controller lets this instance override clips without changing other
        // animators that use it. The clip list read below needs at least three clips: index 0 is
        // the initial clip and index 2 is the loop clip.
        animOverrideController = new AnimatorOverrideController(anim.runtimeAnimatorController);
        animOverrideController.name = "Overridden animator";
        anim.runtimeAnimatorController = animOverrideController;
        clipOverrides = new AnimationClipOverrides(animOverrideController.overridesCount);
        animOverrideController.GetOverrides(clipOverrides);
        initialClipName = anim.runtimeAnimatorController.animationClips[0].name;
        initialClip = anim.runtimeAnimatorController.animationClips[0];
        loopClipName = anim.runtimeAnimatorController.animationClips[2].name;
        loopClip = anim.runtimeAnimatorController.animationClips[2];
    }

    public void SetClip(AnimationClip newInitialClip, AnimationClip newLoopClip) 
    {
        // A null clip falls back to the default recorded in PrepareOverrideController, so a pooled
        // object does not keep clips from an earlier use. IsCanLoop ends true only when a loop
        // clip is given.
        anim.SetBool("IsCanLoop", false);
        //Initial Clip
        if (null != newInitialClip)
            clipOverrides[initialClipName] = newInitialClip;
        else
            clipOverrides[initialClipName] = initialClip;
        //Loop Clip
        if (null != newLoopClip)
        {
            anim.SetBool("IsCanLoop", true);
            clipOverrides[loopClipName] = newLoopClip;
        }
        else
            clipOverrides[loopClipName] = loopClip;

        animOverrideController.ApplyOverrides(clipOverrides);
    }

    public void SetReverse(bool reverse)
    {
        anim.SetBool("Reverse", reverse);
    }

    public void SetPosition(Unit unit)
    {
        GameObject pivot = unit.effectsPivot;
        Vector3 pivotPos = (pivot == null) ? unit.transform.position : pivot.transform.position;
        pivotPos.z -= 1;
        transform.position = pivotPos;
        transform.SetParent(unit.transform);
        parentUnit = unit;
    }

    Unit parentUnit;
    SpriteRenderer spriteRenderer;

    void Update()
    {
        if (parentUnit != null && parentUnit.Renderer != null && spriteRenderer != null)
        {
            spriteRenderer.sortingLayerID = parentUnit.Renderer.sortingLayerID;
            spriteRenderer.sortingOrder = parentUnit.Renderer.sortingOrder; 
        }


        // Only non-looping effects end here: once layer 0's normalizedTime reaches 1, the object
        // goes back to the pool.
        if (!anim.GetBool("IsCanLoop") && anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
        {
            anim.StopPlayback();
            ZoneManager.Instance.ZoneObjectPool.ReturnObject(gameObject);
        }
    }
}
