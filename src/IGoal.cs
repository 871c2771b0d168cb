public interface IGoal
{
    event Hole.LevelEnd levelEnd;

    bool CheckEnd();

    void SetNumOfBallsInside(int bInside);
}
