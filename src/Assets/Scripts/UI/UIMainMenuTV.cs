using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Sounds;

/// <summary>
/// Класс-описание рамки телевизора интерфейсов
/// </summary>
public class UIMainMenuTV : MonoBehaviour, INeedRaycastConvertion
{
    /// <summary>
    /// Корневой элемент для создания интерфейсов
    /// </summary>
    public RectTransform root;

    /// <summary>
    /// Камера для отрисовки интерфейсов
    /// </summary>
    public Camera cam;

    /// <summary>
    /// Рейкастер, обеспечивающий нажатие клавиш интерфейса
    /// </summary>
    public GraphicRaycaster raycaster;

    /// <summary>
    /// Ссылка на экземпляр класса
    /// </summary>
    public static UIMainMenuTV Inst;

    /// <summary>
    /// Аниматор эффектов
    /// </summary>
    public Animator effectAnimator;

    /// <summary>
    /// Проигран ли эффект "ТВ"
    /// </summary>
    private bool isPlayedEffect;

    /// <summary>
    /// Скрипт отключения эффекта отображения интерфейсов
    /// </summary>
    public MonoBehaviour disableViewEffect;

    /// <summary>
    /// Звуковой эффект перелистывания интерфейсов
    /// </summary>
    public AudioClip tvNoiseSound;

    /// <summary>
    /// Звуковой эффект выключения телевизора
    /// </summary>
    public AudioClip tvOffSound;

    /// <summary>
    /// Held until the animator's end-of-on and start-of-off notifications call OnEndTvOn and
    /// OnStartOffTV.
    /// </summary>
    private Action tvOnCallBack;
    private Action callbackOff;

    /// <summary>
    /// True at start and after PlayTVOff, so the first screen shown gets the longer noise fade (2 s
    /// in, 0.5 s out) instead of 0.5 s and 0.25 s.
    /// </summary>
    private bool firstRun = true;

    /// <summary>
    /// Возвращает камеру для отрисовки телевизора
    /// </summary>
    /// <returns></returns>
    public Camera GetCamera()
    {
        return cam;
    }

    /// <summary>
    /// Выдает рейкастер интерфейсов телевизора
    /// </summary>
    /// <returns> Модуль рейкаста </returns>
    public GraphicRaycaster GetRaycaster()
    {
        return raycaster;
    }

    private void Awake()
    {
        // The last instance to wake replaces any earlier one.
        Inst = this;

        // The TV camera renders only while a screen is set.
        cam.enabled = false;
        // Integer division in pixels; 1920x1080 gives (960, 540).
        transform.position =
            new Vector3(
                Screen.width / 2, Screen.height / 2, transform.position.z);
        disableViewEffect.enabled = true;

        // Effects keep playing when Time.timeScale is zero.
        effectAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
    }

    /// <summary>
    /// Загружает меню в рамку ТВ
    /// </summary>
    /// <param name="screen"> Окно экрана </param>
    public void SetScreen(RectTransform screen)
    {
        cam.enabled = true;

        screen.SetParent(root);
        screen.localScale = Vector3.one;
        screen.localPosition = Vector3.zero;
        
        // The distortion plays only once the on-effect has started, so a screen set before that
        // appears without it.
        if (isPlayedEffect)
        {
            effectAnimator.SetTrigger("Destortion");
        }

        SoundManager
            .Instance
            .GetAudioSource()
            .SetClip(tvNoiseSound)
            .SetType(Sounds.AudioType.UI)
            .PlayInOut(timeIn: firstRun ? 2f : 0.5f, timeOut: firstRun ? 0.5f : 0.25f);
        firstRun = false;
    }
    
    /// <summary>
    /// Убирает меню из рамка ТВ
    /// </summary>
    /// <param name="parentScreen"> Родительский интерфейс </param>
    /// <param name="screen"> Дочерний интерфейс </param>
    public void DisableScreen(RectTransform parentScreen, RectTransform screen)
    {
        screen.SetParent(parentScreen);
        cam.enabled = false;
    }

    /// <summary>
    /// Проигрывает "ТВ-шный" эффект
    /// </summary>
    public void PlayTVOnEffect(Action callback = null)
    {
        // Later calls are ignored, including their callback, until OnEndOffTV clears the flag.
        if (!isPlayedEffect)
        {
            isPlayedEffect = true;
            effectAnimator.enabled = true;
            disableViewEffect.enabled = false;

            tvOnCallBack = callback;
        }
    }

    public void OnEndTvOn()
    {
        tvOnCallBack?.Invoke();
        // Cleared so the callback runs at most once.
        tvOnCallBack = null;
    }

    public void PlayTVOff(Action callback)
    {
        callbackOff = callback;
        effectAnimator.SetTrigger("Off");
        
        SoundManager.Instance.GetAudioSource().SetClip(tvOffSound).SetType(Sounds.AudioType.UI).Play();
        firstRun = true;
    }

    public void OnStartOffTV()
    {
        // Not cleared, so each call invokes the same callback again.
        callbackOff?.Invoke();
    }

    public void OnEndOffTV()
    {
        // Restores the initial state so PlayTVOnEffect can run again.
        effectAnimator.SetTrigger("Reset");
        isPlayedEffect = false;
        effectAnimator.enabled = false;
        disableViewEffect.enabled = true;
    }
}
