/*
 * Drives level selection and play on one board: it restores the saved level and ball layout at
 * startup, tracks which levels are unlocked, and swaps table objects in and out. Choosing a level
 * through LoadLevel only records it and closes the door animation. LoadLevelNow then runs
 * StartLevelNowCoroutine, which may pause for an ad, rebuilds the balls when resetBallPositions is
 * set, activates the matching TableLevel_n child and opens the door. Hole and Area objects on the
 * active table raise levelEnd, which calls FinishLevel to unlock progress, advance or wrap the
 * level and save. Persistent state lives in the DataManager's data object.
 */
using UnityEngine;
using System.Collections;

public class LevelManager : MonoBehaviour {

    /// <summary>
    /// Animator of the door panel: its Power bool gates starting a level and showing ads, and
    /// OpenDoor sets its Open bool.
    /// </summary>
    private Animator guiDoors;  

    public GameObject buttonsGroup;

    private Transform table;
    public Transform board;
    public RectTransform[] startPositions;
    private Transform ballsHolder;

    public float startForce;
    public GameObject currentTable;

    private GameObject ballForInstantiate;
    /// <summary>
    /// Live ball objects for the current level, indexed to match disabledBalls and the saved
    /// positionOfBalls list.
    /// </summary>
    private GameObject[] balls;

    private DataManager dataManagerScript;
    /// <summary>
    /// When true, the next StartLevelNowCoroutine destroys the balls and respawns them at the start
    /// markers.
    /// </summary>
    private bool resetBallPositions;
    /// <summary>
    /// Lets the first StartLevelNowCoroutine after startup skip the pause and ad step.
    /// </summary>
    private bool justStarted = true;
    /// <summary>
    /// Polled by StartLevelNowCoroutine and set by ShowInterstitialOrVideo when no ad is shown, or
    /// by AdFinished.
    /// </summary>
    private bool interstitialFinished;
    private PauseApplication pauseApplicationScript;

    public AnimationsManager animationsManager;
    /// <summary>
    /// Set when the first level is finished while level 2 is still locked, so the next ad is
    /// skipped once.
    /// </summary>
    private bool firstLevelAd;
    
	private void Start ()
    {
        dataManagerScript = GameObject.Find("GameController").GetComponent<DataManager>();
        
        ballsHolder = GameObject.Find("Board").transform.FindChild("BallsHolder");
        ballForInstantiate = Resources.Load("Ball") as GameObject;

        guiDoors = GameObject.Find("Canvas").transform.FindChild("Panel").FindChild("Holder").FindChild("Center").GetComponent<Animator>();
        pauseApplicationScript = GameObject.Find("Canvas").transform.FindChild("Panel").FindChild("Holder").FindChild("RightControls").FindChild("Pause").FindChild("Toggle").GetComponent<PauseApplication>();
        
        table = GameObject.Find("Board").transform.FindChild("Table");
        
        // A lastLevel of -1 means no level was recorded, so level 1 is chosen and its balls are
        // spawned later by the reset path.
        if (dataManagerScript.data.lastLevel != -1)
        {
            // lastLevel is 1-based while levels is indexed from 0, so level 3 maps to levels[2].
            dataManagerScript.data.levels[dataManagerScript.data.lastLevel - 1] = true;
            resetBallPositions = dataManagerScript.data.resetBalls;

            LoadLevel(dataManagerScript.data.lastLevel);
            // Balls must exist before LoadTableAndBalls copies the saved positions onto them.
            InstantiateBalls();
            LoadTableAndBalls();
        }
        else
        {
            resetBallPositions = true;
            LoadLevel(1);
        }

    }
    #region level loading
    private void FinishLevel()
    {
        // levels[1] is level 2, so if it is still locked this is the first completion of level 1.
        if(!dataManagerScript.data.levels[1])
        {
            Debug.Log("finishing first level the first time");
            firstLevelAd = true;
        }

        // Runs before LoadLevel changes lastLevel, so this marks the level just finished.
        dataManagerScript.data.levels[dataManagerScript.data.lastLevel - 1] = true;
        dataManagerScript.data.resetBalls = true;
        ResetPositions();
        resetBallPositions = true;
        // After the last level play wraps to level 1; otherwise finishing level 4, for example,
        // loads level 5.
        if (dataManagerScript.data.lastLevel == GlobalVariables.numOfLevels)
        {
            LoadLevel(1);
        }
        else
        {
            LoadLevel(dataManagerScript.data.lastLevel + 1);
        }
        // Saved after LoadLevel so the new lastLevel and the reset flag are stored together.
        dataManagerScript.Save();
        if (animationsManager != null)
        {
            animationsManager.DeleteAnimations();
        }
    }
    
    private void EnableButtons()
    {
        foreach (Transform btn in buttonsGroup.transform)
        {
            // Button names carry a 1-based level after an underscore, so a name ending in "_3"
            // reads index 2.
            int levelIndex = int.Parse(btn.name.Split('_')[1]) - 1;
            bool unlocked = dataManagerScript.data.levels[levelIndex];
            // Locked levels get both the toggle and its event trigger disabled, so the button
            // neither changes state nor fires.
            btn.GetComponent<UnityEngine.UI.Toggle>().enabled = unlocked;
            btn.GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled = unlocked;
        }
    }
    public void ResetPositions()
    {
        resetBallPositions = true;
        // Clearing every disabled flag makes all balls spawn active on the next rebuild.
        for (int i = 0; i < dataManagerScript.data.disabledBalls.Length; i++)
        {
            dataManagerScript.data.disabledBalls[i] = false;
        }
    }
    #endregion

    #region loadAndSave
    private void LoadTableAndBalls()
    {
        // Expects balls to hold at least as many entries as there are saved positions; each
        // position is local to that ball's BallRigidBody child.
        for (int i = 0; i < dataManagerScript.data.positionOfBalls.Count; i++)
        {
            balls[i].transform.FindChild("BallRigidBody").localPosition = dataManagerScript.data.positionOfBalls[i];
        }
        // Once applied, the saved positions are cleared through the GameController's data manager.
        GameController.gameController.dataManager.data.positionOfBalls.Clear();        
    }
    private void SavePositionOfBalls()
    {
        // Cleared first so the list ends with exactly one entry per current ball, in ball index
        // order.
        dataManagerScript.data.positionOfBalls.Clear();
        if (balls != null)
        {
            for (int i = 0; i < balls.Length; i++)
            {
                dataManagerScript.data.positionOfBalls.Add(new DataManager.SerializableVector3(balls[i].transform.FindChild("BallRigidBody").localPosition));
            }
        }
    }
    public void Save()
    {
        // Table objects are named "TableLevel_n". Positions are saved only when the shown table
        // matches lastLevel; else the balls are another level's and none are kept.
        if (currentTable.name.Split('_')[1] == dataManagerScript.data.lastLevel.ToString())
        {
            SavePositionOfBalls();
        }
        else
        {
            dataManagerScript.data.positionOfBalls.Clear();
        }
    }
    #endregion
    
    /// <summary>
    /// Waits sec seconds, then sets the Ball component on every ball to the given enabled state.
    /// </summary>
    IEnumerator EnableBallScript(float sec,bool enable)
    {
        yield return new WaitForSeconds(sec);
        foreach (GameObject ball in balls)
        {
            ball.GetComponent<Ball>().enabled = enable;
        }
    }
    
    private void InstantiateBalls()
    {
        // The count depends on lastLevel, so LoadLevel must have run first.
        balls = new GameObject[GetNumberOfBalls()];
        for (int i = 0; i < balls.Length; i++)
        {
            GameObject ball = Instantiate(ballForInstantiate);
            ball.name = "Ball_" + i;
            ball.transform.SetParent(ballsHolder);
            ball.transform.localPosition = Vector3.zero;
            balls[i] = ball;
            // disabledBalls needs at least as many entries as balls; a ball flagged there is
            // created inactive.
            balls[i].SetActive(!dataManagerScript.data.disabledBalls[i]);
        }
    }
    /// <summary>
    /// Level 1 has one ball, level 2 has two, and every other level uses
    /// GlobalVariables.numOfBalls.
    /// </summary>
    public int GetNumberOfBalls()
    {
        if (dataManagerScript.data.lastLevel == 1)
        {
            return 1;
        }
        else if (dataManagerScript.data.lastLevel == 2)
        {
            return 2;
        }
        else
        {
            return GlobalVariables.numOfBalls;
        }
    }

    /// <summary>
    /// Rebuilds the balls for the current level and replays the start sequence: new balls are
    /// placed on the start markers while the board and ball scripts are off, then pushed, and the
    /// board and scripts come back on after fixed delays.
    /// </summary>
    IEnumerator ResetBallPositions()
    {
        //deleting balls
        if (balls != null)
        {
            foreach (GameObject ball in balls)
            {
                Destroy(ball);
            }
        }
        InstantiateBalls();
        foreach (GameObject ball in balls)
        {
            ball.transform.FindChild("BallRigidBody").GetComponent<Collider2D>().enabled = true;
            // Reactivates the holder that the balls are parented to.
            ball.transform.parent.gameObject.SetActive(true);
            ball.transform.FindChild("BallRigidBody").GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        }
        board.gameObject.SetActive(false);

        //disable the ball script
        StartCoroutine(EnableBallScript(0, false));

        // Marker positions are read only after the end of this frame.
        yield return new WaitForEndOfFrame();
        // Layout components on each marker and all of its ancestors stay off while the world
        // positions are read, and are turned back on below.
        foreach (RectTransform ballStart in startPositions)
        {
            EnableVerOrHorLayout(ballStart, false);
        }
        for (int i = 0; i < balls.Length; i++)
        {
            // Balls cycle through four markers, so six balls use markers 0, 1, 2, 3, 0, 1;
            // startPositions needs at least four entries.
            Vector3 startPosition = startPositions[i % 4].TransformPoint(Vector3.zero);
            // On level 2 the second ball takes marker 3 instead of marker 1.
            if (dataManagerScript.data.lastLevel == 2 && i == 1)
            {
                startPosition = startPositions[3].TransformPoint(Vector3.zero);
            }
            // Zeroed so each ball sits on the 2D plane whatever the marker's world z is.
            startPosition.z = 0;
            balls[i].transform.FindChild("BallRigidBody").position = startPosition;
        }
        foreach (RectTransform ballStart in startPositions)
        {
            EnableVerOrHorLayout(ballStart, true);
        }


        // The board delay grows with ball count: for 4 balls it is 1.4 + 0.1 × 4.25 = 1.825
        // seconds.
        StartCoroutine(EnableBoard(1.4f + (0.1f * (balls.Length+0.25f))));

        //moving balls down
        StartCoroutine(MoveBallsDown(1.4f));

        // Ball scripts come back on after 2 seconds, once the push has begun.
        StartCoroutine(EnableBallScript(2, true));
    }
    

    /// <summary>
    /// Walks from root up through every parent to the top, switching LayoutElement,
    /// VerticalLayoutGroup and HorizontalLayoutGroup wherever they exist.
    /// </summary>
    private void EnableVerOrHorLayout(Transform root, bool enable)
    {
        if (root != null)
        {
            if (root.GetComponent<UnityEngine.UI.LayoutElement>() != null)
            {
                root.GetComponent<UnityEngine.UI.LayoutElement>().enabled = enable;
            }
            if (root.GetComponent<UnityEngine.UI.VerticalLayoutGroup>() != null)
            {
                root.GetComponent<UnityEngine.UI.VerticalLayoutGroup>().enabled = enable;
            }
            if (root.GetComponent<UnityEngine.UI.HorizontalLayoutGroup>() != null)
            {
                root.GetComponent<UnityEngine.UI.HorizontalLayoutGroup>().enabled = enable;
            }
            EnableVerOrHorLayout(root.parent, enable);
        }
    }
    IEnumerator EnableBoard(float sec)
    {
        yield return new WaitForSeconds(sec);
        board.gameObject.SetActive(true);
    }
    IEnumerator MoveBallsDown(float sec)
    {
        yield return new WaitForSeconds(sec);
        // resetBalls is cleared once the push starts, so a later Start restores saved positions
        // instead of respawning the balls.
        dataManagerScript.data.resetBalls = false;
        for (int i = 0; i < balls.Length; i++)
        {
            // A 0.1 second wait comes before each group of four balls, so balls 0–3 are pushed
            // together, then balls 4–7, and so on.
            if(i%4 == 0)
            {
                yield return new WaitForSeconds(0.1f);
            }
            // Each ball gets the same force along y, of size startForce.
            balls[i].transform.FindChild("BallRigidBody").GetComponent<Rigidbody2D>().AddForce(new Vector2(0,startForce));
        }
    }
    #region buttons click
    /// <summary>
    /// Only records and unlocks the level, refreshes the buttons and closes the door. The table is
    /// swapped in StartLevelNowCoroutine.
    /// </summary>
    public void LoadLevel(int numberOfLevel)
    {
        dataManagerScript.data.lastLevel = numberOfLevel;
        dataManagerScript.data.levels[dataManagerScript.data.lastLevel - 1] = true;
        EnableButtons();
        OpenDoor(false);
    }
    public void LoadLevelNow()
    {
        // Starting a level is ignored while the door's Power flag is off.
        if (guiDoors.GetBool("Power"))
        {
            StartCoroutine(StartLevelNowCoroutine());
        }
    }
    private void ShowInterstitialOrVideo()
    {
        // On the interstitial path the flag stays false until AdFinished is called.
        interstitialFinished = false;
        // With Power off no ad is shown and the wait ends at once.
        if (guiDoors.GetBool("Power"))
        {
            // Level 6 uses the Chartboost manager; the wait still ends only through AdFinished.
            if (dataManagerScript.data.lastLevel == 6)
            {
                GameController.gameController.chartboostAdManager.Show();
            }
            else
            {
                // The ad is skipped once after the first completion of level 1, and the flag is
                // cleared.
                if (!firstLevelAd)
                {
                    GameController.gameController.adManager.ShowInterstitial();
                }
                else
                {
                    firstLevelAd = false;
                    interstitialFinished = true;
                }
            }
        }
        else
        {
            interstitialFinished = true;
        }
    }
    /// <summary>
    /// If nothing calls this when the ad closes, StartLevelNowCoroutine waits forever.
    /// </summary>
    public void AdFinished()
    {
        interstitialFinished = true;
    }
    IEnumerator StartLevelNowCoroutine()
    {
        // The first run after startup skips the pause and the ad wait.
        if (!justStarted)
        {
            yield return new WaitForSeconds(0.1f);
            // Pause is called both before and after the ad wait.
            pauseApplicationScript.Pause();
            ShowInterstitialOrVideo();
            while(!interstitialFinished)
            {
                yield return new WaitForEndOfFrame();
            }
            pauseApplicationScript.Pause();

            

        }
        justStarted = false;
        if (resetBallPositions)
        {
            resetBallPositions = false;
            StartCoroutine(ResetBallPositions());
        }
        // Every table child is hidden, and active ones first drop their FinishLevel handler and
        // reset their ball count, so handlers do not pile up when a table is shown again.
        if (table.childCount != 0)
        {
            foreach (Transform child in table)
            {
                if (child.gameObject.activeSelf)
                {
                    if (child.FindChild("Hole") != null)
                    {
                        child.FindChild("Hole").GetComponent<Hole>().levelEnd -= FinishLevel;
                        child.FindChild("Hole").GetComponent<Hole>().SetNumOfBallsInside(0);
                    }
                    if (child.FindChild("Area") != null)
                    {
                        child.FindChild("Area").GetComponent<Area>().levelEnd -= FinishLevel;
                        child.FindChild("Area").GetComponent<Area>().SetNumOfBallsInside(0);
                    }
                }
                child.gameObject.SetActive(false);
                
            }
        }
        // Balls flagged in disabledBalls count as already inside, so the shown table's Hole or
        // Area starts from that count.
        int numOfBallsInside = 0;
        foreach (bool inside in dataManagerScript.data.disabledBalls)
        {
            if (inside)
            {
                numOfBallsInside++;
            }
        }
        // A child named TableLevel_ followed by the level number must exist for this lookup.
        currentTable = table.FindChild("TableLevel_" + dataManagerScript.data.lastLevel).gameObject;
        currentTable.SetActive(true);
        animationsManager = currentTable.GetComponent<AnimationsManager>();

        if (currentTable.transform.FindChild("Hole") != null)
        {
            currentTable.transform.FindChild("Hole").GetComponent<Hole>().SetNumOfBallsInside(numOfBallsInside);
            // Subscribed each time the table is shown; the removal above keeps it to one handler.
            currentTable.transform.FindChild("Hole").GetComponent<Hole>().levelEnd += FinishLevel;
        }
        if (currentTable.transform.FindChild("Area") != null)
        {
            currentTable.transform.FindChild("Area").GetComponent<Area>().SetNumOfBallsInside(numOfBallsInside);
            currentTable.transform.FindChild("Area").GetComponent<Area>().levelEnd += FinishLevel;
        }
        // Only the current level's toggle is left on.
        foreach (Transform btn in buttonsGroup.transform)
        {
            if (btn.name.Split('_')[1] == dataManagerScript.data.lastLevel.ToString())
            {
                btn.GetComponent<UnityEngine.UI.Toggle>().isOn = true;
            }
            else
            {
                btn.GetComponent<UnityEngine.UI.Toggle>().isOn = false;
            }
        }
        OpenDoor(true);
    }
    public void LevelButtonClick(int level)
    {
        // Clicks are accepted unless the door is in its closed state; a rejected click sets the
        // toggles back to lastLevel so the buttons match the running level.
        if (!guiDoors.GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Door_closed"))
        {
            // A chosen level always starts from fresh ball positions.
            dataManagerScript.data.resetBalls = true;
            ResetPositions();
            LoadLevel(level);
        }
        else
        {
            foreach (Transform btn in buttonsGroup.transform)
            {
                if (btn.name.Split('_')[1] == dataManagerScript.data.lastLevel.ToString())
                {
                    btn.GetComponent<UnityEngine.UI.Toggle>().isOn = true;
                }
                else
                {
                    btn.GetComponent<UnityEngine.UI.Toggle>().isOn = false;
                }
            }
        }
    }
    #endregion
    public bool isPowerOn()
    {
        return guiDoors.GetBool("Power");
    }
    public void OpenDoor(bool open)
    {
        guiDoors.SetBool("Open", open);
    }
}
