/*
 * Runs the samurai boss stage. It keeps a looping index into a list of palafitte traps and arms
 * each trap in turn with more supports as difficulty rises. About 0.75 seconds after each step it
 * moves the camera through a fixed cycle of steps. OnLevelStarted has to run before
 * PlayerNextStep, because that is where the camera controller, found by tag, is stored.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelBossSamuraiManager : MonoBehaviour
{
    public List<PalafitteTrap> palafitteTrapList;
    private int difficulty;
    private bool started;
    private int trapCount;
    private int nextTrap;
    /// <summary>
    /// -1 means no camera step is pending; any other value is the time GoToNextStep was called.
    /// </summary>
    private float playerNextStepTimer = -1;
    private GameManager gameManager;
    private CameraStepMovementController cameraStepMovementController;
    private int[] camStepsLoopIdxs;
    private int camStepsLoopId;

    /// <summary>
    /// Maps difficulty 0 to 4 onto 2, 2, 3, 4 and 5 supports; any other value keeps the default of
    /// 1.
    /// </summary>
    int GetHowManySupports()
    {
        int supportTotal = 1;
        switch (difficulty)
        {
            case 0:
                supportTotal = 2;
                break;
            case 1:
                supportTotal = 2;
                break;
            case 2:
                supportTotal = 3;
                break;
            case 3:
                supportTotal = 4;
                break;
            case 4:
                supportTotal = 5;
                break;
        }
        return supportTotal;
    }

    void Awake()
    {
        started = false;
        // The count is read once here, so SetupNextTrap's wrap-around and DisableTraps do not see
        // later changes to the list.
        trapCount = palafitteTrapList.Count;
        difficulty = 0;
        // Starts at -1 so that the first SetupNextTrap lands on index 0.
        nextTrap = -1;
        camStepsLoopIdxs = new int[] { 1, 2, 3, 4, 5 };
        camStepsLoopId = 0;
        playerNextStepTimer = -1;
    }

    void Update()
    {
        if (!started) return;
        // Calls PlayerNextStep once, 0.75 seconds after GoToNextStep, then resets the timer to -1
        // so it does not repeat; a stored time of zero or less never fires.
        if (playerNextStepTimer > 0 && (TimeManager.GetTime - playerNextStepTimer) > 0.75f)
        {
            playerNextStepTimer = -1;
            PlayerNextStep();
        }
    }

    public int Difficulty
    {
        get
        {
            return difficulty;
        }
    } // get, Difficulty 

    //---Callbacks--------------------------------------------------------------

    public void OnStartPickupSword()
    {
        Debug.Log("OnStartPickupSword " + nextTrap);
        palafitteTrapList[nextTrap].EnableTrap();
    }

    public void OnTrapAnimEnded()
    {
    }

    public void GoToNextStep()
    {
        SetupNextTrap();
        palafitteTrapList[nextTrap].DisableTrap();
        playerNextStepTimer = TimeManager.GetTime;
    }

    public void OnSamuraiReachedTrap()
    {
        // When nextTrap is 0 or still -1, the light hidden is the one on index 3 rather than on
        // nextTrap - 1.
        if(nextTrap > 0)
        {
            palafitteTrapList[nextTrap - 1].HideTrapLight();
        }
        else
        {
            palafitteTrapList[3].HideTrapLight();
        }
    }

    //---Functions--------------------------------------------------------------

    public void SetupNextTrap()
    {
        // Difficulty rises before the support count is read, so the first trap after Awake gets
        // difficulty 1 and 2 supports; from the fourth call on, difficulty stays at 4, which gives
        // 5 supports.
        difficulty++;
        if (difficulty > 4) difficulty = 4;
        nextTrap++;
        if (nextTrap == trapCount) nextTrap = 0;
        palafitteTrapList[nextTrap].SetupTrap(GetHowManySupports());
        palafitteTrapList[nextTrap].ShowTrapShield();
        palafitteTrapList[nextTrap].DisableTrap();
        palafitteTrapList[nextTrap].ShowTrapLight();
    }

    public void PlayerNextStep()
    {
        // Wraps before indexing, so the steps run 1, 2, 3, 4, 5, then 1 again.
        if (camStepsLoopId == camStepsLoopIdxs.Length) camStepsLoopId = 0;
        cameraStepMovementController.CurrentStep = camStepsLoopIdxs[camStepsLoopId];
        cameraStepMovementController.GoToNextStep();
        camStepsLoopId++;
    }

    public void OnBossStep()
    {
        palafitteTrapList[nextTrap].OnBossStep();
    }

    private void DisableTraps()
    {
        for (int i = 0; i < trapCount; i++)
        {
            palafitteTrapList[i].DisableTrap();
        }
    }

    //---Callbacks--------------------------------------------------------------

    private void OnStartGameplay()
    {
        Debug.Log("OnStartGameplay");
        started = true;
        for (int i = 0; i < trapCount; i++)
        {
            // Every trap starts with the difficulty-0 count of 2 supports, and only trap 0 gets
            // its shield and light.
            palafitteTrapList[i].SetupTrap(GetHowManySupports());
        }
        palafitteTrapList[0].ShowTrapShield();
        palafitteTrapList[0].ShowTrapLight();
    }

    private void OnStartSamuraiBossGameplay()
    {
        // All traps are disarmed first, then the next trap in the loop is set up and lit.
        DisableTraps();
        SetupNextTrap();
    }

    private void OnLevelStarted()
    {
        gameManager = GameObject.FindGameObjectWithTag("gameManagers").GetComponent<GameManager>();
        GameObject cameraObj = GameObject.FindGameObjectWithTag("MainCamera");
        cameraStepMovementController = cameraObj.GetComponent<CameraStepMovementController>();
    }

    private void OnLevelEnded()
    {
        started = false;
    }
} // class LevelBossSamuraiManager
