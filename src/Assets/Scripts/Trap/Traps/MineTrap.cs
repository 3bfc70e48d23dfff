/*
 * A mine that detonates once, either from Run when the player isn't invulnerable or from its
 * RoomProperty's destroy event. It hides the sprite, explodes and fires OnDetonate.
 */
using UnityEngine;

public class MineTrap : Trap
{
    public UnityEngine.Events.UnityEvent OnDetonate;

    public ExplosionComponent explosive;
    public SpriteRenderer sprite;

    public RoomProperty roomProperty;

    private bool isDetonate = false;

    protected override void Start()
    {
        base.Start();
        roomProperty.OnDestroy += Detonate;
    }

    protected override void PlayAnimation() { }

    protected override void Run()
    {
        if (isDetonate || IsPlayerInvulnerable()) { return; }
        Detonate();           
    }

    void Detonate()
    {
        // Guards both detonation paths so the explosion and the event happen only once.
        if (isDetonate) { return; }
        isDetonate = true;
        sprite.enabled = false;
        explosive.Explode();
        OnDetonate.Invoke();
    }
}
