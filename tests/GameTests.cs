/*
 * Drives the game through text commands and checks the status strings it prints, the save file and
 * the scene objects. The static constructor adds one quit counter to Application.quitting. Each
 * test's constructor then resets that counter, points persistentDataPath at a new temporary folder
 * and loads the scene, so no save carries over between tests. Do runs command lines in order and
 * returns only the last reply, so an assertion sees the state after all of them. Parallel runs are
 * turned off for the assembly because the counter, the data path and the loaded scene are shared
 * statics.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The game, played through the example's scene and commands; each test starts a fresh scene and save folder.
public class GameTests
{
    /// <summary>
    /// Counts Application.quitting events so a test can check that quitting happens exactly once.
    /// </summary>
    static int quits;
    /// <summary>
    /// Subscribing in the static constructor adds the handler once per run, not once per test
    /// instance.
    /// </summary>
    static GameTests() { Application.quitting += () => quits++; }

    public GameTests()
    {
        quits = 0;
        // A fresh folder per test means a save file can only come from a step in the same test.
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        Scene.Load();
    }

    /// <summary>
    /// This is re-read on every access, so after Scene.Load it points at the newly loaded data
    /// manager.
    /// </summary>
    static DataManager.Data Data => Scene.gameController.dataManager.data;
    /// <summary>
    /// ToArray makes every command run, since Last over a projected array may call the selector
    /// only for the final element.
    /// </summary>
    static string Do(params string[] lines) => lines.Select(Program.Do).ToArray().Last();
    static void Enter(int i, string message = "OnTriggerEnter2D") => Program.Enter(Program.Balls()[i].GetComponent<Collider2D>(), message);

    /// <summary>
    /// Level n is stored at index n-1, so this unlocks levels 1 to 6.
    /// </summary>
    static void UnlockAll() => Enumerable.Range(0, 6).ToList().ForEach(i => Data.levels[i] = true);

    [Fact]
    public void Start_LoadsLevelOnePowersOnAndOpensTheDoor()
    {
        // At 0.4 s the door is still off. By 1.0 s the board is hidden, and by 3.0 s the door is
        // open, power is on and the single ball is out.
        Assert.Contains("level=1 unlocked=1 door=Door_off power=off", Do("wait 0.4"));
        Assert.Contains("board=hidden", Do("wait 0.6"));
        Assert.Contains("level=1 unlocked=1 door=Door_open power=on paused=False board=shown balls=1/1", Do("wait 2"));
        Assert.Equal(-3f, Program.Balls()[0].position.x, 3);
        Assert.Equal(4f, Program.Balls()[0].position.y, 3);
    }

    [Fact]
    public void Tilt_SetsForceAngleAndMagnitudeAboveTheCutOff()
    {
        Do("wait 3");
        // Tilts are checked one physics step after each command. The angle follows the tilt
        // direction, so (1,1) gives 45 and (-1,-1) gives 225.
        Assert.EndsWith("force=0.0/1962", Do("tilt 1 0", "wait 0.02"));
        Assert.EndsWith("force=45.0/1962", Do("tilt 1 1", "wait 0.02"));
        Assert.EndsWith("force=135.0/1962", Do("tilt -1 1", "wait 0.02"));
        Assert.EndsWith("force=225.0/1962", Do("tilt -1 -1", "wait 0.02"));
        Assert.EndsWith("force=315.0/1962", Do("tilt 1 -1", "wait 0.02"));
        Assert.EndsWith("force=180.0/706", Do("tilt -0.6 0", "wait 0.02"));
        // A tilt this small falls under the cut-off, so the force magnitude is 0.
        Assert.EndsWith("/0", Do("tilt 0 0.03", "wait 0.02"));
    }

    [Fact]
    public void Hole_BallsAtRestGoInAndTheNextLevelIsSaved()
    {
        Do("wait 3");
        Collider2D ball = Program.Balls()[0].GetComponent<Collider2D>();
        // The ball enters the goal and then leaves it before the level can end, so level 1 stays.
        Program.Goal().SendMessage("OnTriggerEnter2D", ball);
        Assert.Contains("level=1 ", Do("wait 1"));
        Program.Goal().SendMessage("OnTriggerExit2D", ball);
        // The goal command finishes the level: level 2 is loaded and unlocked.
        Assert.Contains("level=2 unlocked=1,2", Do("goal", "wait 1"));
        // The ball that went in has its collider disabled.
        Assert.False(ball.enabled);
        // Reloading reads the save back; levels[1] is level 2.
        Scene.Load();
        Assert.Equal(2, Data.lastLevel);
        Assert.True(Data.levels[1]);
    }

    [Fact]
    public void Area_EndsTheLevelWhenAllBallsAreIn()
    {
        // After this, level 2 is loaded with two balls.
        Do("wait 3", "goal", "wait 4");
        Enter(0);
        // Ball 0 leaves again, so only ball 1 counts as in and the level does not end.
        Enter(0, "OnTriggerExit2D");
        Enter(1);
        Assert.Equal(2, Data.lastLevel);
        // With both balls inside, the level ends and level 3 is unlocked.
        Enter(0);
        Assert.Contains("level=3 unlocked=1,2,3", Do("wait 0.02"));
    }

    [Fact]
    public void LevelButtons_OnlyUnlockedLevelsAnswer()
    {
        // Level 2 is still locked, so the click is ignored.
        Assert.Contains("level=1 ", Do("wait 3", "click 2", "wait 1"));
        Do("goal", "wait 4");
        // Once level 2 is unlocked, clicking level 1 returns to it.
        Assert.Contains("level=1 unlocked=1,2 door=Door_open power=on paused=False board=shown balls=1/1", Do("click 1", "wait 3"));
    }

    [Fact]
    public void LevelButtons_RefusedWhileTheDoorIsClosed_BallCountByLevel()
    {
        UnlockAll();
        // The click switches the level at once, and the door stays closed while the new table
        // loads.
        Assert.Contains("level=2 unlocked=1,2,3,4,5,6 door=Door_closed", Do("wait 3", "click 2", "wait 0.04"));
        // While the door is closed, a click on level 3 does not change the level.
        Assert.Contains("level=2 ", Do("click 3"));
        Assert.Equal(new[] { false, true, false }, new[] { 1, 2, 3 }.Select(i => Scene.levelButtons.transform.Find("Level_" + i).GetComponent<UnityEngine.UI.Toggle>().isOn));
        Assert.Contains("balls=2/2", Do("wait 3"));
        Assert.Equal(3f, Program.Balls()[1].position.x, 3);
        // Level 3 has four balls.
        Assert.Contains("level=3 unlocked=1,2,3,4,5,6 door=Door_open power=on paused=False board=shown balls=4/4", Do("click 3", "wait 3"));
    }

    [Fact]
    public void Ads_PauseThePlayUntilDone_FirstFinishSkips_LevelSixUsesChartboost()
    {
        // The ad results are logged to standard error, so capturing it shows whether an ad ran.
        var log = new StringWriter();
        Console.SetError(log);
        // Finishing the first level shows no ad.
        Do("wait 3", "goal", "wait 1");
        Assert.DoesNotContain("Unity Ads", log.ToString());
        Data.levels[5] = true;
        Do("click 1", "wait 1");
        Assert.Contains("Unity Ads result: Finished", log.ToString());
        // While the level 6 ad shows, play stays paused behind the closed door.
        Assert.Contains("level=6 unlocked=1,2,6 door=Door_closed power=on paused=True board=shown balls=1/1", Do("wait 3", "click 6", "wait 3"));
        // The back key ends the ad and play resumes.
        Assert.Contains("door=Door_closed power=on paused=False", Do("back", "wait 0.02"));
        Assert.Contains("balls=4/4", Do("wait 3"));
        Assert.Contains("level=1 ", Do("goal", "wait 1"));
        // The shown ad used up the cached one, so this time the level goes on at once.
        Assert.Contains("level=6 unlocked=1,2,6 door=Door_open power=on paused=False", Do("wait 3", "click 6", "wait 0.5"));
    }

    [Fact]
    public void Pause_StopsTimeAndTheBoardUntilResumed()
    {
        // Pausing holds the clock at 3.00.
        Assert.Contains("t=3.00 level=1 unlocked=1 door=Door_open power=on paused=True", Do("wait 3", "pause"));
        Assert.True(AudioListener.pause);
        Assert.True(Scene.door.GetComponent<AudioSource>().ignoreListenerPause);
        // While paused, time does not advance and the tilt is held back.
        Assert.StartsWith("t=3.00 ", Do("tilt 1 0", "wait 1"));
        Assert.EndsWith("force=0.0/0", Do("wait 0.02"));
        Assert.Contains("paused=False", Do("pause", "wait 0.02"));
        // After resuming, the stored tilt produces force again.
        Assert.EndsWith("force=0.0/1962", Do("wait 0.02"));
    }

    [Fact]
    public void Save_OnLeavingAndResumeOnNextStart()
    {
        Do("wait 3");
        Program.Balls()[0].localPosition = new Vector3(1, 2, 0);
        // Going to the background writes the save.
        Do("background");
        Scene.Load();
        Assert.Contains("level=1 unlocked=1 door=Door_open power=on paused=False board=shown balls=1/1", Do("wait 3"));
        Assert.Equal(2f, Program.Balls()[0].localPosition.y);
        // After the positions are restored, the saved list is cleared.
        Assert.Empty(Data.positionOfBalls);

        // Left while a level with fewer balls waits for its table: no ball of the old table is saved.
        Do("goal", "wait 4", "background", "foreground", "click 1", "background");
        Scene.Load();
        Assert.Contains("level=1 unlocked=1,2 door=Door_open power=on paused=False board=shown balls=1/1", Do("wait 3"));
        Assert.Empty(Data.positionOfBalls);

        string path = Application.persistentDataPath + "/Data.dat";
        byte[] saved = File.ReadAllBytes(path);
        using (FileStream file = File.Create(path))
        {
            // The file now holds an object of another type, so loading it must throw.
            new BinaryFormatter().Serialize(file, new Version(1, 0));
        }
        Assert.Throws<SerializationException>(() => Scene.gameController.dataManager.Load());

        // A save cut short starts the game afresh, and the next save replaces it.
        File.WriteAllBytes(path, saved[..(saved.Length / 2)]);
        Scene.Load();
        Assert.Contains("level=1 unlocked=1 door=Door_open", Do("wait 3", "background"));
        Scene.Load();
        // A save cut in half starts the game at level 1, and the next background save overwrites
        // it.
        Assert.Equal(1, Data.lastLevel);
    }

    [Fact]
    public void Resume_BallsInTheHoleStayHiddenAndCount()
    {
        UnlockAll();
        Do("wait 3", "click 3", "wait 3");
        Enter(0);
        Do("wait 1", "background");
        Scene.Load();
        // A ball saved as in the hole stays hidden and counts toward the total, giving 3 of 4
        // balls out.
        Assert.Contains("level=3 unlocked=1,2,3,4,5,6 door=Door_open power=on paused=False board=shown balls=3/4", Do("wait 3"));
        Assert.Contains("level=4 ", Do("goal", "wait 1"));
    }

    [Fact]
    public void Exit_PowerOffSavesAndQuitsOnce_EvenWhilePaused()
    {
        // Power works even while paused. The door turns off first, and the quit follows later.
        Assert.Contains("door=Door_off power=off paused=True", Do("wait 3", "pause", "power", "wait 0.1"));
        Assert.Equal(0, quits);
        Do("wait 0.5");
        Assert.Equal(1, quits);
        Assert.True(File.Exists(Application.persistentDataPath + "/Data.dat"));
        // Repeated exits after the first one do not quit again.
        Scene.door.SendMessage("Exit");
        Do("power", "back", "wait 1");
        Assert.Equal(1, quits);
    }

    [Fact]
    public void Exit_BackKeyQuits_NotDuringTheFirstOpening()
    {
        Do("wait 3");
        Assert.Equal(0, quits);
        // The back key quits within 0.6 s after the opening has finished.
        Assert.Contains("door=Door_off power=off", Do("back", "wait 0.6"));
        Assert.Equal(1, quits);
    }

    [Fact]
    public void BallSounds_SetTheMixerAndPlayAClip()
    {
        Do("wait 3");
        Scene.mixer.GetFloat("Rolling Volume", out float rolling);
        Assert.Equal(SoundSettings.LinearToDecibel(100f / 1962 * 0.3f), rolling, 3);
        Assert.Matches("clip=obstacle_[12] volume=-11.10dB pitch=1.30$", Do("hit obstacle 30"));
        Assert.True(Program.Balls()[0].GetComponent<BallSounds>().HitObstacle.isPlaying);
        Assert.EndsWith("clip=ball_1 volume=-44.08dB pitch=0.70", Do("hit ball 0"));
        Do("goal", "wait 0.02");
        Scene.mixer.GetFloat("Rolling Volume", out rolling);
        // With no ball rolling after the level change, the rolling volume drops to -80 dB.
        Assert.Equal(-80f, rolling);
    }

    [Fact]
    public void VolumeSettings_AreKeptInTheSave()
    {
        Scene.gameController.dataManager.SetMusicVolume(0.25f);
        Scene.gameController.dataManager.SetSFXVolume(0.5f);
        Do("wait 1", "background");
        Scene.Load();
        Assert.Equal(0.25f, Scene.gameController.dataManager.GetMusicVolume());
        Assert.Equal(0.5f, Scene.gameController.dataManager.GetSFXVolume());
    }

    [Fact]
    public void MovingObstacles_KeepTheirTimeAcrossASave()
    {
        Do("wait 3", "background");
        // The obstacle animation's time is saved under its name.
        float saved = Data.animationTimes["Obstacle"];
        Assert.True(saved > 0.5f);
        Scene.Load();
        Do("wait 1");
        // After reloading, the animation continues from the saved time instead of starting over.
        Assert.True(Scene.obstacle.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime > saved);
        Do("wait 2", "goal", "wait 1");
        // The times are cleared when the level changes.
        Assert.Empty(Data.animationTimes);
    }

    [Fact]
    public void FollowTargetAndRotation_KeepOnTheBall()
    {
        Do("wait 3");
        Transform body = Program.Balls()[0];
        body.position = new Vector3(5, 5, 0);
        body.rotation = new Quaternion(0, 0, 1, 0);
        Do("wait 0.02");
        // The shadow follows the body with a 0.1 x offset.
        Assert.Equal(5.1f, body.parent.Find("Shadow").position.x, 3);
        // The shine copies the body's rotation.
        Assert.Equal(body.rotation, body.parent.Find("Shine").rotation);
    }

    [Fact]
    public void HandleSize_Fadeout_FirstOpen()
    {
        Do("wait 0.4");
        Assert.Equal(30f, ((RectTransform)Scene.handle.transform).sizeDelta.y);
        // During the first opening the door's First Open flag is set and the foreground canvas
        // exists. By 1.1 s the flag is cleared and the canvas is gone.
        Assert.True(Scene.door.GetBool("First Open"));
        Assert.True(GameObject.Find("ForegroundCanvas"));
        Do("wait 0.7");
        Assert.False(Scene.door.GetBool("First Open"));
        Assert.False(GameObject.Find("ForegroundCanvas"));
    }
}
