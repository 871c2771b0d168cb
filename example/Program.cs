using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// The start: loads the scene, then reads typed commands, one a line, and runs the frames.
public static class Program
{
    static bool quit;

    static void Main(string[] args)
    {
        if (args.Length > 0) Application.persistentDataPath = Directory.CreateDirectory(args[0]).FullName;
        Application.quitting += () => quit = true;
        Scene.Load();
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine(Do(line));
        }
        if (quit) Console.WriteLine("quit");
    }

    // Runs one command and answers with the status line.
    public static string Do(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float Number(int i) => float.Parse(words[i], System.Globalization.CultureInfo.InvariantCulture);
        string extra = "";
        switch (words.FirstOrDefault())
        {
            case "wait":
                Host.Run(Number(1));
                break;
            case "tilt":
                Input.SetAxis("Horizontal", Number(1));
                Input.SetAxis("Vertical", Number(2));
                break;
            case "click":
                // A level button: the toggle turns on unless it is disabled; its EventTrigger, when enabled, calls the level.
                Transform button = Scene.levelButtons.transform.Find("Level_" + words[1]);
                if (button.GetComponent<Toggle>().enabled) button.GetComponent<Toggle>().isOn = true;
                if (button.GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled) Scene.levelManager.LevelButtonClick(int.Parse(words[1]));
                break;
            case "power":
                Click(Scene.power);
                break;
            case "pause":
                Click(Scene.pause);
                break;
            case "back":
                Input.PressKey(KeyCode.Escape);
                break;
            case "goal":
                foreach (Collider2D ball in Balls().Select(b => b.GetComponent<Collider2D>()).Where(c => c.enabled)) Enter(ball);
                break;
            case "hit":
                Transform body = Balls().FirstOrDefault();
                if (body == null) return Status() + " no ball";
                bool obstacle = words[1] == "obstacle";
                body.SendMessage("OnCollisionEnter2D", new Collision2D { relativeVelocity = new Vector2(Number(2), 0), gameObject = obstacle ? Scene.obstacle : body.gameObject });
                string kind = obstacle ? "Hit Obstacle" : "Hit Ball";
                BallSounds sounds = body.GetComponent<BallSounds>();
                Scene.mixer.GetFloat(kind + " Volume", out float volume);
                Scene.mixer.GetFloat(kind + " Pitch", out float pitch);
                extra = $" clip={(obstacle ? sounds.HitObstacle : sounds.HitBall).clip?.name} volume={volume:F2}dB pitch={pitch:F2}";
                break;
            case "background":
                Host.ApplicationPause(true);
                break;
            case "foreground":
                Host.ApplicationPause(false);
                break;
            default:
                return "commands: wait S, tilt X Y, click N, power, pause, back, goal, hit obstacle|ball SPEED, background, foreground";
        }
        return Status() + extra;
    }

    static void Click(GameObject toggle)
    {
        Toggle t = toggle.GetComponent<Toggle>();
        if (t.enabled && t.interactable) t.isOn = !t.isOn;
    }

    public static Transform Goal() => Scene.levelManager.currentTable.transform.Find("Hole") ?? Scene.levelManager.currentTable.transform.Find("Area");

    // The ball comes to rest on the current table's goal and enters (or leaves) its trigger.
    public static void Enter(Collider2D ball, string message = "OnTriggerEnter2D")
    {
        ball.transform.position = Goal().position;
        ball.attachedRigidbody.velocity = Vector2.zero;
        Goal().SendMessage(message, ball);
    }

    // The BallRigidBody of each active ball.
    public static Transform[] Balls() =>
        Scene.ballsHolder.transform.Cast<Transform>().Where(b => b.gameObject.activeSelf).Select(b => b.Find("BallRigidBody")).ToArray();

    public static string Status()
    {
        DataManager.Data data = Scene.gameController.dataManager.data;
        string door = new[] { "Door_off", "Door_open", "Door_closed" }.FirstOrDefault(s => Scene.door.GetCurrentAnimatorStateInfo(0).IsName(s)) ?? "none";
        AreaEffector2D force = Scene.board.GetComponent<AreaEffector2D>();
        return $"t={Time.time:F2} level={data.lastLevel} unlocked={string.Join(",", Enumerable.Range(1, data.levels.Count).Where(i => data.levels[i - 1]))}" +
            $" door={door} power={(Scene.door.GetBool("Power") ? "on" : "off")} paused={Scene.gameController.paused} board={(Scene.board.activeSelf ? "shown" : "hidden")}" +
            $" balls={Balls().Length}/{Scene.ballsHolder.transform.childCount} force={force.forceAngle:F1}/{force.forceMagnitude:F0}";
    }
}
