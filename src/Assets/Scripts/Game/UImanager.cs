/*
 * Drives the menus, the score and the shot-queue preview. A round starts from the main menu and
 * ends through GameOver. GameOver offers one extra-ball continue per game when a rewarded ad is
 * available; otherwise it saves the best score and shows an ad. Skipping, or letting the
 * four-second timer run out, takes the same ending path. GameManager pushes queue changes through
 * SetUIballsColors and MoveUIballs, and score changes through score.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UImanager : MonoBehaviour
{
    public GameObject mainMenuPanel;
    public GameObject extraBallPanel;
    public Text scoreTxt;
    public Text myBallCOuntTxt;
    public Text bestScoreTxt;
    public List<Animation> bonuses;
    public List<Animation> bonuseBalls;
    public AudioSource audioSource;
    public AudioClip popSound;
    public List<Image> uiBalls;
    /// <summary>
    /// Cleared after one continue and reset by StartGame.
    /// </summary>
    bool isSecondChancePossible = true;
    int _score;
    public static UImanager instance;
    /// <summary>
    /// Every set, including setting it to zero, refreshes the text and replays its animation.
    /// </summary>
    public int score
    {
        get { return _score; }
        set
        {
            _score = value;
            scoreTxt.text = _score.ToString();
            scoreTxt.GetComponent<Animation>().Play();
        }
    }
    public int bestScore
    {
        // Read from PlayerPrefs on every access; 0 until a score is first saved.
        get { return PlayerPrefs.GetInt("bestScore"); }
        set
        {
            PlayerPrefs.SetInt("bestScore", value);
            bestScoreTxt.text = value.ToString();
            bestScoreTxt.transform.parent.gameObject.SetActive(true);
        }
    }
    private void Awake()
    {
        instance = this;
    }
    public Vector2 startPos;
    public float distanceUiBall;
    void Start()
    {
        startPos = uiBalls[0].transform.position;
        // Spacing between preview slots, positive when later slots sit further left.
        distanceUiBall = uiBalls[0].transform.position.x - uiBalls[1].transform.position.x;


        // Each slot rests one spacing to the right of its recorded start. MoveUIballs snaps the
        // slots back to the start row and tweens them to this rest position.
        for (int i = 0; i < uiBalls.Count; i++)
        {
            uiBalls[i].transform.position += new Vector3(distanceUiBall, 0, 0);
        }


        mainMenuPanel.SetActive(true);
        if (bestScore == 0)
            bestScoreTxt.transform.parent.gameObject.SetActive(false);
        else
            bestScoreTxt.text = bestScore.ToString();
    }
    public void StartGame()
    {
        isSecondChancePossible = true;
        mainMenuPanel.SetActive(false);
        // The game is started before the state becomes inGame and throwing is armed.
        GameManager.instance.StartNewGame();
        TouchManager.gameState = GameState.inGame;
        TouchManager.instance.canMakeNewThrow = true;
        score = 0;
    }
    public void continueGameWithExtraBalls()
    {
        // Uses up the continue and stops the auto-close timer before the queue is refilled.
        isSecondChancePossible = false;
        StopCoroutine("timerForClosingExtraBallPanel");
        extraBallPanel.SetActive(false);
        mainMenuPanel.SetActive(false);
        GameManager.instance.continueGame();
        TouchManager.gameState = GameState.inGame;
        TouchManager.instance.canMakeNewThrow = true;
    }
    public void GameOver()
    {
        // adController is called on both branches, so it must exist.
        if (isSecondChancePossible && adController.current.isIncentivizedAvailable())
        {
            mainMenuPanel.SetActive(false);
            extraBallPanel.SetActive(true);
            StartCoroutine("timerForClosingExtraBallPanel");
        }
        else
        {
            mainMenuPanel.SetActive(true);
            TouchManager.gameState = GameState.mainMenu;
            TouchManager.instance.canMakeNewThrow = false;

            if (score > bestScore)
            {
                bestScore = score;
            }
            adController.current.showAd();
        }
    }
    int bonusAnimIndex = -1;
    /// <summary>
    /// The index starts at −1 so the first call uses entry 0. Adds 10 points after the 1.5 s
    /// animation.
    /// </summary>
    public IEnumerator PlayBonusAnim()
    {
        audioSource.PlayOneShot(popSound);
        bonusAnimIndex++;
        Animation anim = bonuses[bonusAnimIndex % bonuses.Count];
        Animation animBall = bonuseBalls[bonusAnimIndex % bonuseBalls.Count];
        anim.gameObject.SetActive(true);
        anim.Play();
        animBall.gameObject.SetActive(true);
        animBall.Play();
        yield return new WaitForSeconds(1.5f);
        anim.gameObject.SetActive(false);
        animBall.gameObject.SetActive(false);
        score += 10;

    }
    public Text multimergeTextVal;
    public Text multimergeTextFixed;
    /// <summary>
    /// Shows e.g. "x3" for one second; GameManager starts it by name.
    /// </summary>
    IEnumerator showMultimergeText(int multiLevel)
    {
        multimergeTextVal.text = "x" + multiLevel;
        multimergeTextVal.gameObject.SetActive(true);
        multimergeTextFixed.gameObject.SetActive(true);
        yield return new WaitForSeconds(1f);
        multimergeTextVal.gameObject.SetActive(false);
        multimergeTextFixed.gameObject.SetActive(false);
    }
    bool canAnimate = true;
    /// <summary>
    /// Slides at most once per 0.2 s; a call inside that window only recolors the slots.
    /// </summary>
    public void MoveUIballs(List<int> ballColors)
    {
        if (canAnimate)
        {
            canAnimate = false;
            Invoke("CanAnimate", 0.2f);
        }
        else
        {
            SetUIballsColors(ballColors);
            return;
        }

        for (int i = 0; i < uiBalls.Count; i++)
        {
            uiBalls[i].transform.position = new Vector2(startPos.x - i * distanceUiBall, startPos.y);
            // Slot i shows queue entry i + 1, because entry 0 is the loaded shot; slots without an
            // entry are hidden.
            if (ballColors.Count > (i + 1))
            {
                uiBalls[i].enabled = true;
                uiBalls[i].color = GameManager.instance.BallColors[ballColors[i + 1]].color;
            }
            else
                uiBalls[i].enabled = false;

            iTween.MoveTo(uiBalls[i].gameObject, uiBalls[i].transform.position + new Vector3(distanceUiBall, 0, 0), 0.2f);

        }
    }
    void CanAnimate()
    {
        canAnimate = true;
    }
    /// <summary>
    /// Uses the same slot mapping as MoveUIballs but moves nothing.
    /// </summary>
    public void SetUIballsColors(List<int> ballColors)
    {

        for (int i = 0; i < uiBalls.Count; i++)
        {
            if (ballColors.Count > (i + 1))
            {
                uiBalls[i].enabled = true;
                uiBalls[i].color = GameManager.instance.BallColors[ballColors[i + 1]].color;
            }
            else
                uiBalls[i].enabled = false;


        }
    }
    /// <summary>
    /// Declining the continue ends the game the same way as the timer does.
    /// </summary>
    public void skipButtonPressed()
    {
        StopCoroutine("timerForClosingExtraBallPanel");
        extraBallPanel.SetActive(false);

        mainMenuPanel.SetActive(true);
        TouchManager.gameState = GameState.mainMenu;
        TouchManager.instance.canMakeNewThrow = false;

        if (score > bestScore)
        {
            bestScore = score;
        }
        adController.current.showAd();
    }
    /// <summary>
    /// Counts down four seconds of frame time, then ends the game as if skip had been pressed.
    /// </summary>
    IEnumerator timerForClosingExtraBallPanel()
    {
        for (float time = 4f; ;)
        {
            time -= Time.deltaTime;
            if (time <= 0)
                break;
            yield return null;
        }
        extraBallPanel.SetActive(false);

        mainMenuPanel.SetActive(true);
        TouchManager.gameState = GameState.mainMenu;
        TouchManager.instance.canMakeNewThrow = false;

        if (score > bestScore)
        {
            bestScore = score;
        }
        adController.current.showAd();
    }
}
