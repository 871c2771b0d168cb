using UnityEngine;

public class Area : MonoBehaviour, IGoal
{
    int balls, ballsInside;

    public event Hole.LevelEnd levelEnd;

    void OnEnable()
    {
        ballsInside = 0;
        balls = GameController.gameController.dataManager.levelManagerScript.GetNumberOfBalls();
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag(Tags.Ball))
        {
            ballsInside++;
            if (CheckEnd())
            {
                levelEnd();
            }
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag(Tags.Ball))
        {
            ballsInside--;
        }
    }

    public bool CheckEnd()
    {
        return balls == ballsInside;
    }

    public void SetNumOfBallsInside(int bInside)
    {
        ballsInside = bInside;
    }
}
