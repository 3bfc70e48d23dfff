/*
 * Wind zone that pushes the player's Rigidbody2D on each physics step it stays in the 2D trigger,
 * with force falling off linearly with distance. Its on/off state is read from the zone's object
 * status on enable, and Activate and Deactivate keep the flag, particles and animator in step.
 */
using UnityEngine;

public class WindTrap : MonoBehaviour, GamePlayEvents.ICloneGameObject
{
    public float power;
    public Vector2 direction;
    [Tooltip("За каждую еденицу дистанции от ловушки к игроку, отнимает мощность")]
    public float fadingPowerOfDistance;
    [SerializeField, HideInInspector]
    private string _sourcePrefabHash;
    bool isActive;
    public ParticleSystem[] particles;
    public Animator anim;

    void OnEnable()
    {
        isActive = ZoneManager.Instance.objectsStatus.GetStatus(this, true);
        if (isActive)
            Activate();
        else
            Deactivate();
    }

    void OnTriggerStay2D(Collider2D collision)
    {
        if (!isActive) return;
        if (collision.tag != "Player") return;

        IPhysicsStatus iPhysics = collision.GetComponent<IPhysicsStatus>();
        if (iPhysics != null)
        {
            // A player with physics disabled is not pushed; an object without IPhysicsStatus is
            // pushed.
            if (!iPhysics.isEnablePhysics) return;
        }

        AddForce(collision.gameObject.GetComponent<Rigidbody2D>());
    }

    void AddForce(Rigidbody2D body)
    {
        if (body == null)
            return;
        // Example: power 10, fading 2 and distance 3 give strength 4 along direction; beyond
        // distance 5 the value is negative and the push reverses.
        Vector2 pushDir = direction.normalized * (power - Vector2.Distance(this.transform.position, body.position) * fadingPowerOfDistance);
        body.AddForce(pushDir);
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawLine(this.transform.position, this.transform.position + (Vector3)direction);
    }

    public void Activate()
    {
        isActive = true;
        SetActiveFX(true);
        SetActiveAnimation(true);
    }

    public void Deactivate()
    {
        isActive = false;
        SetActiveFX(false);
        SetActiveAnimation(false);
    }

    public string getPrefabHash
    {
        get
        {
            return _sourcePrefabHash;
        }
    }

    void SetActiveFX(bool isActive)
    {
        foreach (ParticleSystem particle in particles)
        {
            if (isActive)
            {
                // Particles are rewound before Play so that activation starts the effect from its
                // beginning.
                particle.time = 0;
                particle.Play();
            }
            else
            {
                particle.Stop();
            }
        }
    }

    void SetActiveAnimation(bool isActive)
    {
        anim.SetBool("isActive", isActive);
    }
}
