/*
 * Supplies acceleration from the Horizontal and Vertical input axes, refilling one reused vector
 * on every read of Acceleration.
 */
using UnityEngine;

public class KeyboardUserInput : IUserInputProxy {
    private Vector2 acceleration;
    
    public Vector2 Acceleration
    {
        get
        {
            acceleration.x = Input.GetAxis("Horizontal");
            acceleration.y = Input.GetAxis("Vertical");
            return acceleration;
        }
    }
    
    public KeyboardUserInput()
    {
    }
}
