/*
 * Plays mumble sounds at random intervals from the unit's position while it is enabled and alive.
 * A per-frame loop hooked onto GlobalTime.onUpdate counts elapsed time. When the drawn delay
 * passes, it plays the clip array through a SoundManager audio source and draws a new delay. The
 * unit's death or a disable stops the current sound and unhooks the loop; after death the
 * component never restarts.
 */
using Sounds;
using UnityEngine;

public class UnitMumbling : MonoBehaviour
{
    [SerializeField]
    private AudioClip[] mumblingSounds;
    [SerializeField, Tooltip("Минимальное время между проигрываниями спец. звуков")]
    private MinMaxHelperF delayTime;
    
    private float currentMumbleTime;
    private float nextMumbleTime;
    private AudioSourceObject currentMumble;
    
    private UnitEnemy enemy;
    private bool isDead;
    
    private void Awake()
    {
        nextMumbleTime = Random.Range(0f, delayTime.max);
    }

    private void OnEnable()
    {
        if (isDead)
            return;
        
        SetNextMumbleTime();
        
        // Each enable subscribes once, and StopSounds removes both handlers again.
        GlobalTime.onUpdate += MainSoundLoop;

        enemy = GetComponent<UnitEnemy>();

        if (enemy != null)
        {
            enemy.OnDie += OnDie;
        }
    }

    private void MainSoundLoop()
    {
        currentMumbleTime += Time.deltaTime;
        
        // With no clips, time keeps accumulating but nothing ever plays.
        if (currentMumbleTime < nextMumbleTime || mumblingSounds.Length == 0)
            return;
        
        currentMumble = SoundManager.Instance.GetAudioSource();
        currentMumble.SetClip(mumblingSounds)
            .SetType(Sounds.AudioType.SFX)
            .SetPosition(transform.position)
            .Play();

        SetNextMumbleTime();
    }

    private void SetNextMumbleTime()
    {
        currentMumbleTime = 0;
        // A delayTime of 2 to 5 gives a wait anywhere from 2 to 5 seconds.
        nextMumbleTime = Random.Range(delayTime.min, delayTime.max);
    }

    private void OnDie()
    {
        isDead = true;
        StopSounds();
    }

    private void OnDisable()
    {
        // After death, OnDie has already stopped the sound and removed the handlers.
        if (isDead)
            return;
        
        StopSounds();
    }

    public void StopSounds()
    {
        if (currentMumble != null)
        {
            currentMumble.Stop();
        }
        
        GlobalTime.onUpdate -= MainSoundLoop;
        
        if (enemy != null)
        {
            enemy.OnDie -= OnDie;
        }
    }
}
