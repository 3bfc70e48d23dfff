using System.Collections;
using UnityEngine;

/// <summary>
/// Щупальце, которое появляется на двери когда её запирают.
/// </summary>
public class DoorTentacle : MonoBehaviour
{
    const string animBoolStir = "Stir";

    /// <summary>
    /// The start offset is drawn from [-0.15, 0.15] on local x only.
    /// </summary>
    private const float maxShift = 0.15f; // на сколько может максимально сместиться щупальце в сторону в начале анимации

    private Door door;
    private Animator anim;
    private SpriteRenderer spriteRenderer;
    /// <summary>
    /// Captured in Awake, before any random shift, so OnDisable can undo that shift.
    /// </summary>
    private Vector2 origPosition;

    public EffectContainer[] effects;

    void Awake()
    {
        door = GetComponentInParent<Door>();
        anim = GetComponent<Animator>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        origPosition = transform.localPosition;
    }

    private void OnEnable()
    {
        // Корутину запускаем только если комната с дверью — с игроком, иначе нельзя считать размер спрайта
        if (door.props.room == null || !door.props.room.HasPlayer)
            return;

        // Начинаем со случайного места
        Vector2 curPosition = transform.localPosition;
        // The shift adds to the current position, and OnDisable restores origPosition so offsets
        // do not pile up across enables.
        transform.localPosition = new Vector2(curPosition.x + UnityEngine.Random.Range(-maxShift, maxShift),
                                              curPosition.y);

        // Отражаем щупальца по вертикали случайным образом
        spriteRenderer.flipY = (UnityEngine.Random.Range(0, 2) == 1);

        // Both run over fadeInTime in parallel, so alpha and width reach full at the same time.
        StartCoroutine(FadeIn());
        StartCoroutine(Grow());
    }

    private void OnDisable()
    {
        // На случай, если выключили не дождавшись callback'а затухания (особенно если не стали ждать затухания)
        
        // Возвращаем позицию
        transform.localPosition = origPosition;

        // Восстанавливаем величины, которые меняем
        spriteRenderer.flipY = false;
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (!col.gameObject.CompareTag("Player"))
			return;
			
		DamagePlayerOnContact(col.gameObject);
    }

    /// <summary>
    /// Stay repeats every physics step while the player overlaps; CollisionDamageTimer decides how
    /// often damage lands.
    /// </summary>
    private void OnTriggerStay2D(Collider2D col)
    {
		if (!col.gameObject.CompareTag("Player"))
			return;
			
		DamagePlayerOnContact(col.gameObject);
    }

    public void StartAnimation()
    {
        anim.SetBool(animBoolStir, true);
    }

    public void StartAnimationDelayed(float delay)
    {
        StartCoroutine(DelayAnimation(delay));
    }

    public void Vanish()
    {
        // В редакторе не проигрываем анимацию, иначе щупальца, когда выключаешь DoorSpell, остаются проявленными
        if (!isActiveAndEnabled)
            return;

        StartCoroutine(FadeOut());
        StartCoroutine(Diminish());
    }

    private IEnumerator DelayAnimation(float time)
    {
        yield return new WaitForSeconds(time);
        StartAnimation();
    }

    /// <summary>
    /// Сделать проявляющимся
    /// </summary>
    private IEnumerator FadeIn()
    {
        float ratio;
        float startTime = Time.time;

        // Alpha: 0→MAX
        while (true)
        {
            // ratio runs from 0 to 1 over fadeInTime; example: 0.25 s in gives 0.5 and an alpha of
            // 0.25.
            ratio = (Time.time - startTime) / DoorSpell.fadeInTime;

            if (ratio >= 1.0f)
                break;

            spriteRenderer.color = new Color(1f, 1f, 1f, Mathf.Lerp(0f, DoorSpell.alpha, ratio));
            yield return null;
        }

        // The last loop frame usually ends with ratio below 1, so the exact target is set here.
        spriteRenderer.color = new Color(1f, 1f, 1f, DoorSpell.alpha);
    }

    /// <summary>
    /// Вырастить по горизонтали
    /// </summary>
    private IEnumerator Grow()
    {
        float ratio;
        float startTime = Time.time;

        // Scale: 0→1
        while (true)
        {
            ratio = (Time.time - startTime) / DoorSpell.fadeInTime;

            if (ratio >= 1.0f)
                break;

            // Only x scales, so the tentacle grows sideways from its pivot.
            transform.localScale = new Vector3(ratio, 1f, 1f);
            yield return null;
        }

        transform.localScale = new Vector3(1f, 1f, 1f);
    }

    /// <summary>
    /// Сделать исчезающим
    /// </summary>
    private IEnumerator FadeOut()
    {
        float ratio;
        float startTime = Time.time;

        // Alpha: MAX→0
        while (true)
        {
            ratio = (Time.time - startTime) / DoorSpell.fadeInTime;

            if (ratio >= 1.0f)
                break;

            spriteRenderer.color = new Color(1f, 1f, 1f, Mathf.Lerp(DoorSpell.alpha, 0f, ratio));
            yield return null;
        }

        // It ends fully transparent, and FadeIn restores alpha on the next enable that starts it.
        spriteRenderer.color = new Color(1f, 1f, 1f, 0);
    }

    /// <summary>
    /// Сжаться по горизонтали
    /// </summary>
    private IEnumerator Diminish()
    {
        float ratio;
        float startTime = Time.time;

        // Scale: MAX→0
        while (true)
        {
            ratio = (Time.time - startTime) / DoorSpell.fadeInTime;
            if (ratio >= 1.0f)
                break;

            transform.localScale = new Vector3(1f - ratio, 1f, 1f);
            yield return null;
        }

        // Left at zero width, because OnDisable does not reset scale; Grow rebuilds it from zero.
        transform.localScale = new Vector3(0f, 1f, 1f);
    }
    

    /// <summary>
    /// Applies every non-null effect once per allowed hit; the Damage cast gives null for effects
    /// of any other type.
    /// </summary>
    private void DamagePlayerOnContact(GameObject player)
    {
        if (CollisionDamageTimer.IsCanAttack())
        {
            // Наносим урон игроку, запускаем его виброотдачу
            foreach (EffectContainer ef in effects)
            {
                if (ef == null) continue;
                PlayerManager.instancePlayer.SetDamage(ef.effectFactory.GetEffect(EffectTime.Now) as Damage, transform.position);
            }
        }
        
        
    }

}
