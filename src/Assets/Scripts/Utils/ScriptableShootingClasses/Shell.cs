/*
 * Animates one ejected shell casing: it flies out in an arc to the side of the shot direction,
 * spins, then either bounces and settles on the floor or falls off a room edge and is returned to
 * the zone pool. Init registers the shell with the location's ShellContainer, which caps shells
 * per room by recycling the oldest, and starts rotation and flight in parallel. The flight
 * coroutine chains into the bounce or fall coroutines, and stopping the spin is shared state read
 * by the rotation loop.
 */
using System.Collections;
using Sounds;
using UnityEngine;

public class Shell : MonoBehaviour
{
    public AudioClip sound;
    
    [Tooltip("Название префаба")]
    public string prefabName;
    
    [Tooltip("Расстояние от игрока, на которое падают")]
    public float distance = 1f;
    
    [Tooltip("Разброс расстояния")]
    public float distanceVariance = 0.2f;
    
    [Tooltip("Мин. вращение")]
    public int minRotation = 180;
    
    [Tooltip("Макс. вращение")]
    public int maxRotation = 360;

    [Tooltip("Время, в течение которого падают. Чем больше, тем ниже, относительно ног персонажа, оказываются")]
    public float timeToFall = 0.425f;

    public SpriteRenderer spriteRenderer;

    public float freeFallingHeight = 4;
    public float freeFallingSpeed = 0.1f;
    
    private bool isRotating = true;
    
    private const float AnimTime = 0.6f;
    private const float BounceTime = 0.3f;
    private const float ParabolicHeight = 0.5f;
    private const float MaxBounceHeight = 0.25f;
    private const float RotationAngle = 20f;
    private const float MinDistance = 1f;
    private const float MaxDistance = 2f;

    private const float isoHeightCompensation = -0.5f;
    private const float isoAngleCompensation = 0.5f;

    /// <summary>
    /// Rendering one order behind or in front of the player depends on which half-circle the shot
    /// points into.
    /// </summary>
    public void Init(Direction8 shotDir)
    {
        // Registering may send an older shell back to the pool when the room's ring of slots is
        // full.
        ZoneManager.Instance.actualLocation.ShellContainer.Add(this);

        spriteRenderer.sortingLayerName = "Player";
        spriteRenderer.sortingOrder = PlayerManager.instancePlayer.Renderer.sortingOrder +
                                      (AngleHelper.IsInLeftSemiCircle(shotDir) ? -1 : 1);

        StartCoroutine(AnimateRotation());
        StartCoroutine(AnimateBarrelRelease(transform.position, shotDir));
    }

    /// <summary>
    /// Turns by one random step within ±20 degrees every frame, so spin speed depends on frame
    /// rate, until StopRotation clears the flag.
    /// </summary>
    public IEnumerator AnimateRotation()
    {
        float rotationAngle = Random.Range(-RotationAngle, RotationAngle);
        while (isRotating)
        {
            gameObject.transform.localEulerAngles += new Vector3(0, 0, rotationAngle);
            yield return null;
        }
    }

    private IEnumerator AnimateBarrelRelease(Vector3 startPos, Direction8 shotDir)
    {
        float animTime = Time.time;

        // Ejection goes roughly perpendicular to the shot, with a random integer jitter from -10
        // to 9 degrees.
        var angle = AngleHelper.FixAngle(AngleHelper.Direction8ToEulerZ(shotDir) - 90 + Random.Range(-10, 10));
        Vector3 offset = AngleHelper.GetPos(Vector2.zero, angle, GetDistance(), GetDistance() * 0.5f);
        // Lowers the landing point by half a unit so the casing lands below the spawn height.
        offset.y += isoHeightCompensation;
        while (true)
        {
            // The arc lasts 0.6 s of game time; the loop exits before the last set, so the shell
            // rests at the final frame's position rather than exactly at the target.
            var pointInAnim = (Time.time - animTime) / AnimTime;
            if (pointInAnim >= 1)
                break;
            transform.position = AnimHelper.ParabolicLerp(startPos, startPos + offset, ParabolicHeight, pointInAnim);
            yield return null;
        }
        
        // Neither branch runs when the location is not a Room, so the shell stays where the arc
        // left it.
        Room room = ZoneManager.Instance?.actualLocation as Room;
        
        if (room != null)
        {
            if (room.IsPointWithinRoomWC(transform.position))
            {
                // Bounces a fifth of the ejection offset further and moves to the floor layer so
                // the player draws over it.
                StartCoroutine(AnimateBounce(transform.position, offset/5));
            
                PlayerManager.instancePlayer.unitSfx.PlaySound(sound, PlaybackType.Single, Sounds.AudioType.SFX);
            
                spriteRenderer.sortingLayerName = "Floor";
                spriteRenderer.sortingOrder = 1000;
            }
            else
            {
                Vector3 startPoint = transform.position;
                // With the default height 4, the sideways drift is offset/(6-4), which is half the
                // ejection offset, added to a drop of 4 units along gravity.
                Vector3 endPoint = transform.position + Physics.gravity.normalized * freeFallingHeight + offset/(6-freeFallingHeight);
                StartCoroutine(AnimateFall(startPoint, endPoint));
            }
        }
    }
    
    private IEnumerator AnimateBounce(Vector3 pos, Vector3 endPos)
    {
        float bounceTime = Time.time;
        // A random height of up to 0.25, halved when passed to the lerp, so each bounce differs.
        float bounceHeight = Random.Range(0, MaxBounceHeight);

        while (true)
        {
            var pointInAnim = (Time.time - bounceTime) / BounceTime;
            if (pointInAnim >= 1)
                break;
            transform.position =
                AnimHelper.ParabolicLerp(pos, pos + endPos, bounceHeight / 2, pointInAnim);
            yield return null;
        }

        // Snaps to the floor after the bounce; the shell then stays there, and only a shell
        // outside the room bounds goes on to fall.
        endPos = AngleHelper.OnFloor(pos + endPos);
        transform.position = endPos;

        Room room = ZoneManager.Instance?.actualLocation as Room;
        
        if (room != null)
        {
            if (room.IsPointWithinRoomWC(transform.position))
            {
                StopRotation();
            }
            else
            {
                Vector3 startPoint = transform.position;
                Vector3 endPoint = transform.position + Physics.gravity.normalized * freeFallingHeight;
                StartCoroutine(AnimateFall(startPoint, endPoint, true));
            }
        }
    }

    private IEnumerator AnimateFall(Vector3 startPos, Vector3 endPos, bool bounced = false)
    {
        float starTime = Time.time;

        // Nominal duration is height over speed, 4 / 0.1 = 40 s with the defaults, before easing
        // shortens it.
        float fullTime = freeFallingHeight/freeFallingSpeed;

        while (true)
        {
            var pointInAnim = (Time.time - starTime) / (fullTime);
            
            if(bounced)
                pointInAnim *= AnimHelper.EaseInSine(pointInAnim);
            else
                pointInAnim *= (1f + pointInAnim * 0.5f);

            if (pointInAnim >= 1)
                break;
            transform.position = Vector3.Lerp(startPos, endPos, pointInAnim);
            yield return null;
        }
        
        transform.position = AngleHelper.OnFloor(endPos);
        StopRotation();
        
        // Only a shell that fell is returned here; shells that settle inside a room wait for
        // ShellContainer to recycle them.
        ZoneManager.Instance.ZoneObjectPool.ReturnObject(gameObject);
    }

    private float GetDistance()
    {
        return Random.Range(MinDistance, MaxDistance);
    }

    private void StopRotation()
    {
        isRotating = false;
    }
}

/// <summary>
/// Ring buffer holding at most 100 shells per location; adding the 101st sends the shell in slot 0
/// back to the pool if it is still active.
/// </summary>
public class ShellContainer
{
    private int count;
    private Shell[] shellContainer;

    private const int MaxShellsInRoom = 100;

    public ShellContainer()
    {
        shellContainer = new Shell[MaxShellsInRoom];
    }

    public void Add(Shell shell)
    {
        // Clears any older slot still pointing at this shell, since a pooled shell can be
        // registered again.
        for (int i = 0; i < MaxShellsInRoom; i++)
        {
            if (shellContainer[i] == shell)
                shellContainer[i] = null;
        }

        if (shellContainer[count] != null && shellContainer[count].gameObject.activeSelf)
        {
            ZoneManager.Instance.ZoneObjectPool.ReturnObject(shellContainer[count].gameObject);
        }

        shellContainer[count] = shell;

        count++;
        if (count >= MaxShellsInRoom)
            count = 0;
    }
}
