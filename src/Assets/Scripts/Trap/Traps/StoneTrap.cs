/*
 * A falling-stone trap built around a child object named Stone whose starting local height is
 * stored in Awake. The first Run while the player is vulnerable fades the stone in. Each
 * PlayAnimation drops it to the ground over dropTime, then deals damage, shows debris, shakes the
 * camera, plays a sound and bounces it up higher than before. When the checked collider exits, a
 * timer runs, and at its end the stone fades out. Re-entering cancels that timer, and Deactivate
 * hides the stone at once.
 */
using System.Collections;
using UnityEngine;

public class StoneTrap : Trap
{
    [Tooltip("Время, в течение которого падает камень, сек")]
    [SerializeField]
    private float dropTime = 0.25f;
    [Tooltip("Время исчезновения камня, когда игрок выходит из ловушки, сек")]
    [SerializeField]
    private float deactivateTime = 1f;
    [Tooltip("Время анимации появления/исчезновения камня, сек")]
    [SerializeField]
    private float stoneFadeInOutTime = 0.3f;
    [Tooltip("Звуки")]
    [SerializeField]
    private AudioClip[] sounds;
    [Tooltip("Насколько выше первоначального положения поднимается камень для второго и последующих срабатываний, раз")]
    [SerializeField]
    private float heightExcessCoef = 1.2f;

    private bool isShowing;
    private bool isHiding;

    private GameObject stone;
    private Transform stoneTrans;
    private Coroutine deactTimer;

    // Высота полета камня, вниз и вверх по оси Y
    private float startY;
    /// <summary>
    /// Current top of the fall; ShowStone resets it to startY, and each drop raises it by
    /// heightExcessCoef.
    /// </summary>
    private float height;

    private UnitSFX sfx;

    private void Awake()
    {
        // A child named Stone must exist, or the following line fails in Awake.
        stoneTrans = transform.Find("Stone");
        stone = stoneTrans.gameObject;
        startY = stoneTrans.localPosition.y;
        sfx = GetComponent<UnitSFX>();
    }

    private void OnEnable()
    {
        // The stone stays hidden on enable until a Run fades it in.
        stone.SetActive(false);
    }

    protected override void Run()
    {
        if (IsPlayerInvulnerable()) { return; }

        if (!isShowing)
        {            
            // Cancels any fade-out, timer or movement still running before the new fade-in starts.
            StopAllCoroutines();
            StartCoroutine(ShowStone());

            isShowing = true;
        }            

        base.Run();
    }

    protected override void OnTriggerExit(Collider collider)
    {
        if (!CheckCollider(collider)) return;

        // Starts one deactivation timer per exit; OnTriggerEnter clears isHiding and stops it.
        if (!isHiding)
        {
            isHiding = true;
            deactTimer = StartCoroutine(DeactivationTimer());
        }
        base.OnTriggerExit(collider);
    }

    protected override void OnTriggerEnter(Collider collider)
    {
        if (!CheckCollider(collider)) return;

        isHiding = false;
        if (deactTimer != null)
            StopCoroutine(deactTimer);
        base.OnTriggerEnter(collider);
    }

    public override void Deactivate()
    {
        base.Deactivate();
        stone.SetActive(false);
    }

    private IEnumerator ShowStone()
    {
        height = startY;
        stone.SetActive(true);
        SpriteRenderer sr = stone.GetComponent<SpriteRenderer>();
        sr.color = new Color(1, 1, 1, 0);

        float startTime = Time.time;
        while (true)
        {
            // t runs from 0 to 1 over stoneFadeInOutTime in scaled time: with 0.3, alpha is 0.5
            // after 0.15 seconds.
            float t = (Time.time - startTime) / stoneFadeInOutTime;
            if (t >= 1)
                break;

            sr.color = new Color(1, 1, 1, t);
            yield return null;
        }
        // The loop stops before t reaches 1, so full opacity is set here.
        sr.color = Color.white;
    }

    private IEnumerator HideStone()
    {
        SpriteRenderer sr = stone.GetComponent<SpriteRenderer>();
        sr.color = new Color(1, 1, 1, 1);

        float startTime = Time.time;
        while (true)
        {
            float t = (Time.time - startTime) / stoneFadeInOutTime;
            if (t >= 1)
                break;

            sr.color = new Color(1, 1, 1, 1 - t);
            yield return null;
        }

        // Full transparency is set here, because the loop stops before alpha reaches 0, and only
        // then is the stone deactivated.
        sr.color = new Color(1, 1, 1, 0);
        stone.SetActive(false);
    }

    private IEnumerator DeactivationTimer()
    {
        yield return new WaitForSeconds(deactivateTime);

        // Clearing isShowing lets the next Run fade the stone in again.
        isShowing = false;
        StartCoroutine(HideStone());
    }

    protected override void PlayAnimation()
    {
        StartCoroutine(MoveStoneDown());
    }

    private IEnumerator MoveStoneDown()
    {
        float x = stoneTrans.localPosition.x;
        float time = 0;

        while (true)
        {
            time += Time.deltaTime;
            // t counts down from 1 to 0, so the stone starts at height and lands at 0; with
            // dropTime 0.25, t is 0.5 after 0.125 seconds.
            float t = Mathf.Clamp(1 - time / dropTime, 0f, 1f);
            if (t == 0)
                break;

            stoneTrans.localPosition = new Vector2(x, AnimHelper.EaseOutSine(t) * height);
            yield return null;
        }

        // Snaps exactly to the ground, since the loop exits before drawing t = 0.
        stoneTrans.localPosition = new Vector2(x, 0f);

        SetDamageToUnit();
        ShowDebris();
        CameraManager.Instance.Shake(1f, 0.2f);
        sfx.PlaySound(sounds, Sounds.PlaybackType.Single, Sounds.AudioType.SFX);

        // Подскок камня
        height = startY * heightExcessCoef;
        StartCoroutine(MoveStoneUp());
    }

    private IEnumerator MoveStoneUp()
    {
        float x = stoneTrans.localPosition.x;
        float time = 0;

        while (true)
        {
            time += Time.deltaTime;
            // t counts up from 0 to 1, so the stone rises from the ground to the raised height.
            float t = Mathf.Clamp(time / dropTime, 0f, 1f);
            if (t == 1)
                break;

            stoneTrans.localPosition = new Vector2(x, AnimHelper.EaseOutSine(t) * height);
            yield return null;
        }

        stoneTrans.localPosition = new Vector2(x, height);
    }

    private void ShowDebris()
    {
        animator.SetTrigger("Activate");
    }
}
