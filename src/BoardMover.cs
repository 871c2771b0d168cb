/*
 * Tilts the playing field by turning device acceleration, read through an injected input proxy,
 * into the angle and strength of an AreaEffector2D every physics step; InputProxy must be assigned
 * before the first FixedUpdate.
 */
using UnityEngine;

public class BoardMover : MonoBehaviour, IRequireUserInput
{
    [SerializeField]
    private const float maxForce = 1962f;

    private const float accCutOff = 0.03f;
    private AreaEffector2D area;

    public IUserInputProxy InputProxy { get; set; }

    void Start()
    {
        area = GetComponent<AreaEffector2D>();
        if(area == null)
        {
            Debug.LogWarning("This script needs and AreaEffector2D Component on the game object it is on to function");
            return;
        }
    }

    void FixedUpdate()
    {
        Vector2 direction = new Vector2(InputProxy.Acceleration.x, InputProxy.Acceleration.y); 
        area.forceAngle = angleBetweenPoints(Vector2.zero, direction);
        // Readings of length 0.03 or less count as level and give no force; otherwise strength is
        // clamp01(squared length) * maxForce, so a tilt of (0.5, 0) gives 0.25 * 1962 = 490.5.
        if (direction.magnitude <= accCutOff)
        {
            direction = Vector2.zero;
        }
        // Normalizing force
        area.forceMagnitude = Mathf.Clamp01(direction.sqrMagnitude) * maxForce;
    }

    /// <param name="position1">Base position</param>
    /// <param name="position2">Vektorot shto se dobiva preku InputProxy.acceleration</param>
    private float angleBetweenPoints(Vector2 position1, Vector2 position2)
    {
        var targetVec = position2 - position1;
        var standardVec = new Vector2(1f, 0f);
        var angle = Vector2.Angle(targetVec, standardVec);

        // The cross product's z equals minus targetVec.y, so vectors below the x axis get 360
        // minus the angle, giving a 0–360 counterclockwise angle: (0, -1) yields 270.
        if (Vector3.Cross(targetVec, standardVec).z > 0)
        {
            angle = 360f - angle;
        }

        return angle;
    }
}
