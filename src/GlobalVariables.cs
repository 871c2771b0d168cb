/// <summary>
/// Ball and level counts used to size new save data.
/// </summary>
public static class GlobalVariables
{
    public static int numOfBalls = 4;
    public static int numOfLevels = 6;
}
