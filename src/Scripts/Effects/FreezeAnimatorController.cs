/*
 * Plays a staged freeze animation over the animators in the array, ticking from
 * GlobalTime.onUpdate rather than Update. BeginIceAnimation triggers "Forward" on each animator in
 * index order, one every 0.25 s. EndIceAnimation swaps to the end loop, which triggers "Reverse"
 * from the last index down, then invokes the callback and destroys the object after about two more
 * seconds. Both loops share currentTime and counter, which is why the end loop first resets
 * counter to the last index.
 */
using UnityEngine;

public class FreezeAnimatorController : MonoBehaviour
{
    public Animator[] animations = new Animator[4];
    const float ActivationDelay = .25f;
    const int DestroyDelayTime = 2;
    private FreezeEndCallBack callBack;
    float currentTime;
    int counter;

    public void BeginIceAnimation()
    {
        GlobalTime.onUpdate += AnimationStartLoop;
    }

    public void EndIceAnimation(FreezeEndCallBack callBack)
    {
        this.callBack = callBack;
        counter = animations.Length - 1;
        GlobalTime.onUpdate += AnimationEndLoop;
        GlobalTime.onUpdate -= AnimationStartLoop;
    }

    void AnimationStartLoop()
    {
        currentTime += Time.deltaTime;
        if (counter > animations.Length) { return; }
        if (currentTime > ActivationDelay) {
            animations[counter].SetTrigger("Forward");
            currentTime = 0.0f;
            counter = counter + 1;
        }
        if (counter >= animations.Length) {
            GlobalTime.onUpdate -= AnimationStartLoop;
        }
    }

    void AnimationEndLoop()
    {
        currentTime += Time.deltaTime;
        if (currentTime > ActivationDelay && animations.Length > counter && animations[counter] != null) {
            animations[counter].SetTrigger("Reverse");
            currentTime = 0.0f;
            counter = counter - 1;
        }
        if (counter < 0) {
            GlobalTime.onUpdate -= AnimationEndLoop;
            GlobalTime.onUpdate += DestroyAnimation;
            // The callback runs as soon as every stage is reversed, before the two-second wait and
            // the further 0.5 s Destroy delay.
            callBack();
            currentTime = 0;
        }
    }

    void DestroyAnimation()
    {
        if (currentTime > DestroyDelayTime) { return; }
        currentTime += Time.deltaTime;
        if (currentTime > DestroyDelayTime) {
            Destroy(gameObject, 0.5f);
            GlobalTime.onUpdate -= DestroyAnimation;
        }
    }
}
