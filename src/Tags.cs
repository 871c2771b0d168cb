public static class Tags
{
    public const string Ball = "Ball";
    public const string Obstacle = "Obstacle";
}
