using UnityEngine;

//Used on the pause toggle; LevelManager calls it once to pause and once more to resume
public class PauseApplication : MonoBehaviour
{
    public void Pause()
    {
        GameController.gameController.paused = !GameController.gameController.paused;
        Time.timeScale = GameController.gameController.paused ? 0f : 1f;
        AudioListener.pause = GameController.gameController.paused;
    }
}
