using UnityEngine;

public interface IUserInputProxy
{
    Vector2 Acceleration { get; }
}
