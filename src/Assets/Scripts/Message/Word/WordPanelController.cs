/*
 * Lets a word panel be picked by keeping the pointer over it. Hover time builds up each frame, and
 * a gaze circle appears after a start threshold and shrinks. Reaching the maximum time records the
 * panel's first word, plays a sound and blocks reselection for one second. Leaving the panel
 * resets the timer and circle, and ConvertWord swaps which of the two words gets recorded.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;
using System.Collections;

public class WordPanelController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public string thisFirstWord;
    public string thisSecondWord;

    [SerializeField] private Image gazeCircle;
    [SerializeField]private TMP_Text firstWordText;
    [SerializeField]private TMP_Text secondWordText;
    
    bool mouseOver,delayFlag;

    float circleScale;
    float time;
    float gazeDelayTime;

    Vector3 gazeCircleScale;

    private AudioSource selectSE;

    // Start is called before the first frame update
    void Start()
    {
        time = 0.0f;
        gazeDelayTime = 0.1f;
        circleScale = 0.0f;
        delayFlag = false;
        mouseOver = false;
        
        // The starting scale is kept so the shrink can be computed from it and restored on pointer
        // exit.
        gazeCircleScale = gazeCircle.transform.localScale;

        firstWordText.text = thisFirstWord;
        secondWordText.text = thisSecondWord;

        //SE
        selectSE = GameObject.Find("SoundObjects/SEObject").GetComponent<AudioSource>();


    }

    private void Update()
    {
        Gaze();
    }

    private void Gaze()
    {
        if (this.mouseOver && !delayFlag)
        {
            time += Time.deltaTime;

            if (time >= VariableScripts.WORDPANEL_STARTTIME)
            {
                if (gazeCircle.enabled == false)
                {
                    gazeCircle.enabled = true;
                }
                // Shrinks linearly by one full width per second past the start time; with an x
                // scale of 1 and a start time of 0.5, a time of 0.8 gives a scale of 0.7.
                circleScale = gazeCircleScale.x - (time - VariableScripts.WORDPANEL_STARTTIME) * gazeCircleScale.x;

                gazeCircle.transform.localScale = new Vector3(circleScale, circleScale);

                if (time >= VariableScripts.WORDPANEL_MAXTIME)
                {
                    Clicked();
                }
            }
        }
    }

    public void Clicked()
    {
        // delayFlag blocks a second add while the one-second Delay coroutine runs, whether the
        // call comes from gaze or from a direct click.
        if (!delayFlag)
        {
            // Records whichever word is currently shown first, so a prior ConvertWord changes the
            // word that is added.
            PlayerNameManager.NameList.Add(this.thisFirstWord);
            selectSE.Play();
            StartCoroutine("Delay");
        }
    }

    public void ConvertWord()
    {
        string word;

        word = thisFirstWord;

        this.thisFirstWord = this.thisSecondWord;
        this.thisSecondWord = word;

        this.firstWordText.text = this.thisFirstWord;
        this.secondWordText.text = this.thisSecondWord;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        this.mouseOver = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        this.mouseOver = false;
        gazeCircle.transform.localScale = gazeCircleScale;
        
        //時間リセット
        time = 0;

        if (gazeCircle.enabled == true)
        {
            gazeCircle.enabled = false;
        }
    }

    IEnumerator Delay()
    {
        // Zeroing time means a pointer that stays on the panel has to build up a new gaze from the
        // start once the delay ends.
        time = 0;
        delayFlag = true;

        yield return new WaitForSeconds(1);

        delayFlag = false;
    }
}
