using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.Utility;

// The scene, built in code as the scene file holds it, with what the scene wires: the power and pause
// toggles, the door's and the fade's animation controllers and their animation events.
public static class Scene
{
    public static GameController gameController;
    public static LevelManager levelManager;
    public static GameObject board, ballsHolder, levelButtons, power, pause, obstacle, handle, ball;
    public static Animator door;
    public static AudioMixer mixer;

    static readonly Type rect = typeof(RectTransform);

    static GameObject Make(string name, GameObject parent, params Type[] components)
    {
        var g = new GameObject(name, components);
        g.transform.SetParent(parent?.transform, false);
        foreach (Type type in components.Where(t => t != rect)) g.AddComponent(type);
        return g;
    }

    static GameObject Marker(string name, GameObject parent, float x, float y, params Type[] components)
    {
        GameObject g = Make(name, parent, components.Append(rect).ToArray());
        g.transform.localPosition = new Vector3(x, y, 0);
        return g;
    }

    public static void Load()
    {
        Host.Clear();
        GameObject controller = Make("GameController", null, typeof(GameController), typeof(DataManager),
            typeof(AdManager), typeof(ChartboostAdManager), typeof(UserInputProvider));
        gameController = controller.GetComponent<GameController>();

        board = Make("Board", null, typeof(AreaEffector2D), typeof(BoardMover));
        ballsHolder = Make("BallsHolder", board);
        GameObject table = Make("Table", board);
        for (int i = 1; i <= GlobalVariables.numOfLevels; i++)
        {
            GameObject level = Make("TableLevel_" + i, table);
            level.SetActive(false);
            // Even levels end in an area, odd ones in a hole.
            Marker(i % 2 == 0 ? "Area" : "Hole", level, 0, -3, i % 2 == 0 ? new[] { typeof(Area) } : new[] { typeof(Hole), typeof(AudioSource) });
        }
        GameObject firstTable = table.transform.GetChild(0).gameObject;
        obstacle = Marker("Obstacle", firstTable, 2, 0, typeof(Animator));
        obstacle.tag = Tags.Obstacle;
        firstTable.AddComponent<AnimationsManager>().animators = new[] { obstacle.GetComponent<Animator>() };

        GameObject holder = Make("Holder", Make("Panel", Make("Canvas", null, rect), rect), rect, typeof(VerticalLayoutGroup));
        GameObject center = Make("Center", holder, rect, typeof(Animator), typeof(AudioSource), typeof(IgnoreListenerPause),
            typeof(ExitAnimEvent), typeof(LevelManager), typeof(DoorController));
        door = center.GetComponent<Animator>();
        door.SetBool("First Open", true);
        door.behaviours["Door_open"] = new FirstOpen();
        GameObject right = Make("RightControls", holder, rect, typeof(VerticalLayoutGroup));
        pause = Make("Toggle", Make("Pause", right, rect), rect, typeof(Toggle), typeof(PauseApplication));
        pause.GetComponent<Toggle>().onValueChanged.AddListener(on => pause.GetComponent<PauseApplication>().Pause());
        power = Make("Power", right, rect, typeof(Toggle), typeof(ExitApplication));
        power.GetComponent<ExitApplication>().doorAnimator = door;
        power.GetComponent<Toggle>().onValueChanged.AddListener(power.GetComponent<ExitApplication>().Exit);
        GameObject slider = Make("Handle Slide Area", Make("Volume", right, rect), rect);
        ((RectTransform)slider.transform).sizeDelta = new Vector2(160, 30);
        handle = Make("Handle", slider, rect, typeof(HandleSize));
        ((RectTransform)handle.transform).sizeDelta = new Vector2(20, 20);
        levelButtons = Make("Levels", holder, rect, typeof(HorizontalLayoutGroup));
        for (int i = 1; i <= GlobalVariables.numOfLevels; i++) Make("Level_" + i, levelButtons, rect, typeof(Toggle), typeof(EventTrigger));
        GameObject starts = Marker("StartPositions", holder, 0, 4, typeof(HorizontalLayoutGroup));
        Make("ForegroundCanvas", null, rect, typeof(DestroyFadeout), typeof(FadeController));

        mixer = new AudioMixer { name = "Ball" };
        ball = new GameObject("Ball");
        // Kept inactive so that the prefab itself gets no messages; LevelManager activates each copy.
        ball.SetActive(false);
        ball.AddComponent<Ball>();
        GameObject body = Make("BallRigidBody", ball, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(BallSounds));
        body.tag = Tags.Ball;
        BallSounds sounds = body.GetComponent<BallSounds>();
        sounds.mixer = mixer;
        sounds.HitBall = Make("HitBall", body, typeof(AudioSource)).GetComponent<AudioSource>();
        sounds.HitObstacle = Make("HitObstacle", body, typeof(AudioSource)).GetComponent<AudioSource>();
        sounds.udari = new[] { new AudioClip { name = "obstacle_1" }, new AudioClip { name = "obstacle_2" } };
        sounds.udariLoptica = new[] { new AudioClip { name = "ball_1" } };
        FollowTarget shadow = Make("Shadow", ball, typeof(FollowTarget)).GetComponent<FollowTarget>();
        shadow.target = body.transform;
        shadow.offset = new Vector3(0.1f, -0.1f, 0);
        Make("Shine", ball, typeof(FollowRotation)).GetComponent<FollowRotation>().target = body.transform;
        Resources.Add("Ball", ball);

        levelManager = center.GetComponent<LevelManager>();
        levelManager.buttonsGroup = levelButtons;
        levelManager.board = board.transform;
        levelManager.startPositions = Enumerable.Range(0, 4)
            .Select(i => (RectTransform)Marker("Start_" + i, starts, 2 * i - 3, 0, typeof(LayoutElement)).transform).ToArray();
        levelManager.startForce = -500;
        levelManager.currentTable = firstTable;
        gameController.dataManager = controller.GetComponent<DataManager>();
        gameController.dataManager.levelManagerScript = levelManager;
        gameController.adManager = controller.GetComponent<AdManager>();
        gameController.adManager.levelManager = levelManager;
        gameController.chartboostAdManager = controller.GetComponent<ChartboostAdManager>();
        gameController.chartboostAdManager.levelManager = levelManager;
    }
}

// The door's animation controller: off without Power, else open or closed by Open. Entering a state
// fires its animation event on the door's object. In Normal mode it stands still while time is stopped.
public class DoorController : MonoBehaviour
{
    void Update()
    {
        Animator animator = GetComponent<Animator>();
        if (Time.timeScale == 0 && animator.updateMode == AnimatorUpdateMode.Normal) return;
        string state = !animator.GetBool("Power") ? "Door_off" : animator.GetBool("Open") ? "Door_open" : "Door_closed";
        if (animator.GetCurrentAnimatorStateInfo(0).IsName(state)) return;
        animator.Play(state);
        if (state == "Door_closed") SendMessage("LoadLevelNow");
        if (state == "Door_off") SendMessage("Exit");
    }
}

// The fade's animation controller: the fade ends after 1 s and fires its event.
public class FadeController : MonoBehaviour
{
    IEnumerator Start()
    {
        yield return new WaitForSeconds(1);
        SendMessage("DetroyFadeourCanvasSelf");
    }
}
