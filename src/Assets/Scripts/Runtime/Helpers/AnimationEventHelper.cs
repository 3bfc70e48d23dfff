/*
 * Lets animation events fire three inspector-wired UnityEvents, destroy their object, or hand the
 * object back to the zone object pool.
 */
using UnityEngine;
using UnityEngine.Events;

public class AnimationEventHelper : MonoBehaviour
{
    public UnityEvent FirstEvent;
    public UnityEvent SecondEvent;
    public UnityEvent ThirdEvent;

    public void OnFirstEvent()
    {
       FirstEvent?.Invoke();
    }
    public void OnSecondEvent()
    {
        SecondEvent?.Invoke();
    }
    public void OnThirdEvent()
    {
        ThirdEvent?.Invoke();
    }

    public void DestroyObject()
    {
        Destroy(this.gameObject);
    }

    public void ReturnToPool()
    {
        // Needs ZoneManager.Instance. The object goes back to the pool instead of being destroyed.
        ZoneManager.Instance.ZoneObjectPool.ReturnObject(this.gameObject);
    }
}
