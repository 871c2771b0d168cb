/*
 * Keeps a single GameController alive across scene loads; other scripts reach the data and ad
 * managers through its static field.
 */
using UnityEngine;

public class GameController : MonoBehaviour
{
    public static GameController gameController;

    public DataManager dataManager;
    public AdManager adManager;
    public ChartboostAdManager chartboostAdManager;

    public bool paused;

    // Use this for initialization
    void Awake()
    {
        // The first instance persists, and any later copy destroys its whole GameObject.
        if (gameController == null)
        {
            DontDestroyOnLoad(gameObject);
            gameController = this;
        }
        else if (gameController != this)
        {
            Destroy(gameObject);
        }
    }
}
