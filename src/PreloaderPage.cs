/*
 * A preloader page that either starts the game after a short loading screen, or first fetches an
 * expansion file through GooglePlayDownloader. Start freezes the page animation on its first frame
 * and hides both roots. PlayEnterAnim plays the animation and runs PreloaderStartGame, which shows
 * the loading view, waits 2 seconds and sets callStartGame, so Update calls GameManager.StartGame.
 * The download path fetches the OBB and polls every half second until its main path exists. It
 * then loads that file with WWW and starts the game a second later.
 */
using System;
using System.Collections;
using UnityEngine;

public class PreloaderPage : MonoBehaviour
{
    public UITextField feedbackTxt;
    public UIButton startDownloadBtn;

    public GameObject rootGo;
    public GameObject loadingGo;

    private GameManager gameManager;

    private string expPath;
    String logtxt;

    private bool alreadyLogged;
    private bool downloadStarted;
    private bool callStartGame;

    private void LocalizeTexts()
    {
        transform.FindChild("loadingGo/loadingTxt").gameObject.GetComponent<UITextField>().text = Translator.Instance.GetText("loading_wait");
    }

    private void Awake()
    {
        this.gameManager = GameObject.FindGameObjectWithTag("gameManagers").GetComponent<GameManager>();
        this.alreadyLogged = false;
        this.downloadStarted = false;
    }

    private void Start()
    {
        LocalizeTexts();

        Animation anim = GetComponent<Animation>();
        if (anim != null)
        {
            // With speed 0, Play followed by Sample shows the clip's first frame without letting
            // it run. PlayEnterAnim sets the speed back to 1.
            anim[anim.clip.name].speed = 0;
            anim.Play(anim.clip.name);
            anim.Sample();
        }

        rootGo.SetActive(false);
        loadingGo.SetActive(false);
    }

    private void Update()
    {
        // The flag is cleared right after the call, so StartGame runs once per time it is set.
        if (callStartGame)
        {
            gameManager.StartGame();
            callStartGame = false;
        }
    }

    private void PlayEnterAnim()
    {
        feedbackTxt.text = " ";
        this.rootGo.SetActive(true);

        Animation anim = GetComponent<Animation>();
        if (anim != null)
        {
            anim[anim.clip.name].speed = 1;
            anim.Play(anim.clip.name);
        }

        StartCoroutine(PreloaderStartGame());
    }

    private void OnNotNowRelease(UIButton button)
    {
        AudioManager.Instance.PlaySound("Click");
        Application.Quit();
    }

    private void OnStartDownloadRelease(UIButton button)
    {
        // The button is hidden at once, so repeated presses can't start more fetches.
        this.startDownloadBtn.gameObject.SetActive(false);
        AudioManager.Instance.PlaySound("Click");

        expPath = GooglePlayDownloader.GetExpansionFilePath();

        GooglePlayDownloader.FetchOBB();

        StartCoroutine(CompleteDownload());
    }

    private void PrintfFedback(string t)
    {
        feedbackTxt.text = t;
    }

    protected IEnumerator CompleteDownload()
    {
        rootGo.SetActive(false);
        loadingGo.SetActive(true);

        string mainPath;

        // The loop has no timeout; it keeps waiting until GetMainOBBPath returns a non-null path.
        do
        {
            yield return new WaitForSeconds(0.5f);
            mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
        } while (mainPath == null);

        // downloadStarted stops a second run of this coroutine from loading the file again. A
        // later run still polls, then ends without doing anything.
        if (!downloadStarted)
        {
            downloadStarted = true;

            string uri = "file://" + mainPath;

            // Version 0 is passed as the cache version for this file URI.
            WWW www = WWW.LoadFromCacheOrDownload(uri, 0);

            yield return www;

            if (www.error != null)
            {
                // On error, the message is shown and the game is not started. The start button
                // stays hidden, so this page offers no retry.
                PrintfFedback("wwww error " + www.error);
            }
            else
            {
                yield return new WaitForSeconds(1f);

                // This path calls StartGame directly instead of going through callStartGame and
                // Update.
                gameManager.StartGame();
            }
        }
    }

    protected IEnumerator PreloaderStartGame()
    {
        rootGo.SetActive(false);
        loadingGo.SetActive(true);

        yield return new WaitForSeconds(2f);

        // StartGame is handed to Update through this flag instead of being called from the
        // coroutine.
        this.callStartGame = true;
    }
}
