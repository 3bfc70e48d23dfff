/*
 * Builds and manages the content of one comics page. Inscriptions and answers are instantiated
 * from their data, or from default Resources prefabs, then parented under the "Inscriptions" and
 * "Answers" containers and tracked in lists and data dictionaries. Init caches those containers
 * and the page image, so it must run before any placement; Awake calls it. Reset restores the page
 * image, writes the live layout back into the data and destroys the placed objects. Answer
 * selection keeps one index, _selAnsIdx, where -1 means none, shared by SelectNextAnswer, hover
 * and clicks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ComicsContentInteractor : MonoBehaviour
{
    public int NumAnswers => _answers.Count;
    public int SelectedAnswerIdx => _selAnsIdx;

    /// <summary>
    /// Maps each spawned object back to the data it was built from, so SaveContentObjectsData can
    /// write the object's current layout into that data.
    /// </summary>
    private Dictionary<ComicsContentInscription, ComicsInscriptionData> _inscriptionStorage =
        new Dictionary<ComicsContentInscription, ComicsInscriptionData>();

    private Dictionary<ComicsContentAnswer, ComicsAnswerData> _answerStorage =
        new Dictionary<ComicsContentAnswer, ComicsAnswerData>();

    private List<ComicsContentInscription> _inscriptions =
        new List<ComicsContentInscription>();

    private List<ComicsContentAnswer> _answers =
        new List<ComicsContentAnswer>();

    private const string ResInscriptionPrefabPath = "Comics/ComicsInscription_Default";
    private const string ResAnswerPrefabPath = "Comics/ComicsAnswer_Default";

    private RectTransform _inscriptionsRT;
    private RectTransform _answersRt;

    private RectTransform _contentRt;
    private RectTransform _pageRt;
    private Vector2 _chrtrPos;
    private Sprite _defaultSprite;
    private Image _pageImg;
    private bool _isInit = false;
    private int _selAnsIdx;

    private void Awake()
    {
        Init();
    }

    public void Init()
    {
        // "Page" must be a direct child, because Transform.Find with a plain name only looks at
        // children. "Inscriptions" is searched scene-wide by GameObject.Find, which only finds
        // active objects.
        var pageTransform = transform.Find("Page");
        _pageImg = pageTransform.GetComponent<Image>();
        _pageRt = pageTransform.GetComponent<RectTransform>();
        // The page image's anchored position and sprite are kept here so Reset can restore them
        // after SetPageSprite or after layout changes.
        _chrtrPos = _pageImg.rectTransform.anchoredPosition;
        _defaultSprite = _pageImg.sprite;
        _contentRt = GetComponent<RectTransform>();
        _inscriptionsRT = GameObject.Find("Inscriptions").GetComponent<RectTransform>();
        _answersRt = GameObjectHelper.FindAny<RectTransform>("Answers");
        _isInit = true;
    }

    public void PlaceInscription(ComicsInscriptionData inscriptionData)
    {
        GameObject inscriptionObj;

        if (inscriptionData.prefab)
            inscriptionObj = Instantiate(inscriptionData.prefab);
        else
            inscriptionObj = Instantiate(Resources.Load<GameObject>(ResInscriptionPrefabPath));

        var inscriptionTextValue = Localization.LocalizationManager.GetText(inscriptionData.textID);
        var rTrans = inscriptionObj.GetComponent<RectTransform>();
        var comicsInscription = inscriptionObj.GetComponentInChildren<ComicsContentInscription>();

        inscriptionObj.transform.SetParent(_inscriptionsRT, false);
        inscriptionObj.name = "Inscription #" + (_inscriptions.Count + 1);

        rTrans.anchorMin = inscriptionData.AnchorMin;
        rTrans.anchorMax = inscriptionData.AnchorMax;
        rTrans.pivot = inscriptionData.Pivot;
        rTrans.localPosition = inscriptionData.position;
        rTrans.eulerAngles = inscriptionData.rotation;
        // Size is set after the anchors, so SetSizeWithCurrentAnchors measures against the new
        // anchors. For example, a 300×80 rect gives a 300×80 inscription whatever its anchor
        // spread.
        rTrans.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, inscriptionData.rect.width);
        rTrans.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, inscriptionData.rect.height);

        // InscriptionSelfWriter types the text out only when a GamePlayStateManager exists.
        // Otherwise the full text is set at once.
        if (inscriptionData.isSelfWriting && GamePlayStateManager.Inst)
        {
            InscriptionSelfWriter writer;

            if (!inscriptionObj.TryGetComponent(out writer))
            {
                writer = inscriptionObj.AddComponent<InscriptionSelfWriter>();
            }

            writer.textToWrite = inscriptionTextValue;
            writer.delay = inscriptionData.selfWritingDelay;
            writer.duration = inscriptionData.selfWritingDuration;
        }
        else
        {
            comicsInscription.SetText(inscriptionTextValue);
        }

        _inscriptions.Add(comicsInscription);
        _inscriptionStorage.Add(comicsInscription, inscriptionData);
    }

    public void PlaceAnswer(ComicsAnswerData answerData, int numPrefix = -1)
    {
        GameObject answerObj;

        if (answerData.prefab)
            answerObj = Instantiate(answerData.prefab);
        else
            answerObj = Instantiate(Resources.Load<GameObject>(ResAnswerPrefabPath));

        var answerTextValue = Localization.LocalizationManager.GetText(answerData.answerId);
        // With numPrefix 2 and the text "Yes", the label becomes "2) Yes". The default of -1 means
        // no prefix.
        var textWithNumPrefix = numPrefix == -1
            ? answerTextValue
            : string.Format("{0}) {1}", numPrefix, answerTextValue);

        var rTrans = answerObj.GetComponent<RectTransform>();
        var comicsAnswer = answerObj.GetComponentInChildren<ComicsContentAnswer>();

        // An answerId of 0 replaces the whole label, prefix included, with a single space.
        if (answerData.answerId == 0)
        {
            textWithNumPrefix = " ";
        }
        
        rTrans.localScale = _answersRt.localScale;
        rTrans.SetParent(_answersRt, false);
        rTrans.SetAsLastSibling();
        rTrans.name = "Answer #" + (_answers.Count + 1);
        
        ComicsAnswerData.ApplyRectTransformData(rTrans, answerData);

        comicsAnswer.SetText(textWithNumPrefix);
        // Count is read before the Add below, so it equals this answer's index. Only the first
        // answer placed starts selected, which matches the _selAnsIdx of 0 that Reset leaves.
        comicsAnswer.Select(_answers.Count == 0);

        _answers.Add(comicsAnswer);
        _answerStorage.Add(comicsAnswer, answerData);
    }

    public void Reset()
    {
        if (!_isInit)
            return;

        _pageImg.sprite = _defaultSprite;
        _pageImg.rectTransform.anchoredPosition = _chrtrPos;
        
        if (UIDescriptionInputPanel.instance)
        {
            // With no current comics the method returns here and skips the save, the clear and the
            // index reset below.
            if(!ComicsController.Instance.CurrentComics) 
                return;
            
            var isAutoCloseComics = !ComicsController.Instance.CurrentComics.PageData.autoReadEnabled;
            var isDefaultScale = _contentRt.localScale == UIComicsWindow.inst.root.localScale;
            
            // If auto read is enabled and the scale is not the default, the full-size layout is
            // restored. If auto read is disabled and the scale is the default, the content
            // shrinks. The other two combinations keep the current scale and only reset the page
            // offsets.
            if (!isAutoCloseComics && !isDefaultScale)
            {
                // Auto read is allowed and _contentRT scale != default scale
                _contentRt.offsetMax = Vector2.zero;
                _contentRt.offsetMin = Vector2.zero;
                _contentRt.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            }
            else if (isAutoCloseComics && isDefaultScale)
            {
                // With float heights of 1000 for the window and 200 for the panel, refHeight is
                // 800, ratio is 1 - 0.25 = 0.75 and shift is 96. The content therefore moves up 96
                // units and shrinks to 75%.
                var descHeight = UIDescriptionInputPanel.instance.Height;
                var refHeight = UIComicsWindow.inst.Height - descHeight;
                var ratio = 1 - descHeight / refHeight;
                var shift = (descHeight / 2) - 4f;
                var refScale = _contentRt.localScale;

                _contentRt.offsetMax = new Vector2(0, shift);
                _contentRt.offsetMin = new Vector2(0, shift);
                _contentRt.localScale = new Vector3(refScale.x * ratio, refScale.y * ratio, refScale.z);
            }
            
            _pageRt.offsetMax = Vector2.zero;
            _pageRt.offsetMin = Vector2.zero;
        }
        
        // Layout must be saved before ClearSceneFromObjects destroys the objects whose
        // RectTransforms it reads and empties the dictionaries it walks.
        SaveContentObjectsData();

        ClearSceneFromObjects();

        _selAnsIdx = 0;
    }

    public void SelectAnswer(int answrIdx)
    {
        if (answrIdx < 0 || answrIdx > _answers.Count - 1)
            return;

        if (!_answers[answrIdx].IsInteractable)
            return;

        DeselectAllAnswers();

        _answers[answrIdx].Select(true);
        _selAnsIdx = answrIdx;
    }

    /// <summary>
    /// Works like the index overload, but looks the answer up in _answers and logs an error for a
    /// null or unknown answer. Mouse hover comes in here.
    /// </summary>
    public void SelectAnswer(ComicsContentAnswer answer)
    {
        if (answer == null)
        {
            Debug.LogError("Selected answer is NULL!");
            return;
        }

        var answrIdx = _answers.IndexOf(answer);

        if (answrIdx < 0)
        {
            Debug.LogError("Selected answer is not exist in ComicsContentInteractor data!");
            return;
        }

        if (!_answers[answrIdx].IsInteractable)
            return;

        DeselectAllAnswers();

        _answers[answrIdx].Select(true);
        _selAnsIdx = answrIdx;
    }

    /// <summary>
    /// Selects the clicked answer and passes its list index, or -1 if it is not in the list, to
    /// UIComicsWindow. _selAnsIdx ends at -1 because DeselectAllAnswers clears it and nothing here
    /// sets it again.
    /// </summary>
    public void SelectAnswerWithMouseClick(ComicsContentAnswer answerToSelect)
    {
        DeselectAllAnswers();
        answerToSelect.Select(true);
        
        UIComicsWindow.inst.UseAnswerWithMouseClick(_answers.IndexOf(answerToSelect));
    }

    public void SelectNextAnswer(int direction)
    {
        if (_answers.Count == 0)
            return;

        // The index is clamped, not wrapped. With 3 answers, index 2 and direction +1 give 3,
        // which is clamped to 2. From -1 (nothing selected), direction -1 gives -2, which is
        // clamped to 0.
        _selAnsIdx += direction;

        if (_selAnsIdx < 0)
            _selAnsIdx = 0;

        if (_selAnsIdx > _answers.Count - 1)
            _selAnsIdx = _answers.Count - 1;

        // Passing true keeps the index just computed; a plain DeselectAllAnswers would overwrite
        // it with -1.
        DeselectAllAnswers(true);
        _answers[_selAnsIdx].Select(true);
    }

    public void DeselectAllAnswers(bool keepAnswerIndex = false)
    {
        foreach (var ansr in _answers)
            ansr.Select(false);

        if (!keepAnswerIndex)
            _selAnsIdx = -1;
    }

    public void Show(bool state)
    {
        gameObject.SetActive(state);
    }

    public void ShowAnswers(bool state)
    {
        _answersRt.gameObject.SetActive(state);
    }

    public void SetPageSprite(Sprite sprite)
    {
        if (sprite)
        {
            _pageImg.sprite = sprite;
        }
    }

    /// <summary>
    /// Writes each live object's local position, rotation and rect, plus each answer's offsets and
    /// sizeDelta, into the data entry it was placed from.
    /// </summary>
    private void SaveContentObjectsData()
    {
        foreach (var inscrtStorage in _inscriptionStorage)
        {
            var comicsInscrt = inscrtStorage.Key;
            var inscrtData = _inscriptionStorage[comicsInscrt];
            inscrtData.position = comicsInscrt.RectTrans.localPosition;
            inscrtData.rotation = comicsInscrt.RectTrans.eulerAngles;
            inscrtData.rect = comicsInscrt.RectTrans.rect;
        }

        foreach (var ansrStorage in _answerStorage)
        {
            var comicsAnswr = ansrStorage.Key;
            var answrData = _answerStorage[comicsAnswr];
            var answrRT = comicsAnswr.RectTrans;
            
            answrData.position = answrRT.localPosition;
            answrData.rotation = answrRT.eulerAngles;
            answrData.rect = answrRT.rect;
            answrData.sizeDelta = answrRT.sizeDelta;
            answrData.offsetMin = answrRT.offsetMin;
            answrData.offsetMax = answrRT.offsetMax;
        }
    }

    private void ClearSceneFromObjects()
    {
        // Every child of both containers is passed to GameObjectHelper.Destroy, from the last
        // index down, not only the tracked objects.
        for (var i = _inscriptionsRT.childCount - 1; i >= 0; i--)
            GameObjectHelper.Destroy(_inscriptionsRT.GetChild(i).gameObject);

        for (var i = _answersRt.childCount - 1; i >= 0; i--)
            GameObjectHelper.Destroy(_answersRt.GetChild(i).gameObject);

        _answers.Clear();
        _inscriptions.Clear();

        _answerStorage.Clear();
        _inscriptionStorage.Clear();
    }
}
