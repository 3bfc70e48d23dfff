/*
 * On the RoomProperty's destroy event, fires OnExplosion and scatters a random number of the
 * preset acid objects around the barrel, reparents them to the location's stains container and
 * activates them.
 */
using UnityEngine;

public class AcidBarrel : MonoBehaviour
{
    [Range(0, 10f)]
    public float spreadRadius = 3f;

    public RoomProperty itemProperty;

    public GameObject[] acids;

    public UnityEngine.Events.UnityEvent OnExplosion;

    private void Start()
    {
        itemProperty.OnDestroy += Explosion;
    }

    private void Explosion()
    {
        OnExplosion.Invoke();

        if(acids.Length != 0)
        {
            // Int Range excludes its upper bound: 4 acids give a count of 1 to 3, and the first
            // count entries are used.
            int count = UnityEngine.Random.Range(1, acids.Length);
            

            for (int i = 0; i < count; i++)
            {
                Vector3 position = transform.position;
                position.x += Random.Range(-spreadRadius, spreadRadius);
                // The vertical spread is half the horizontal one, so offsets fall in a box
                // spreadRadius wide by spreadRadius/2 high.
                position.y += Random.Range(-spreadRadius/2f, spreadRadius/2f);
                acids[i].transform.position = AngleHelper.OnFloor(position);
                acids[i].transform.parent = ZoneManager.Instance.actualLocation.StainsContainer;
                acids[i].SetActive(true);
            }
        }
    }
}
