/*
 * Detects balls entering a goal trigger and waits until each has slowed and is near the centre. It
 * then pulls the ball into the centre, counts it, and raises levelEnd once every ball of the level
 * is inside. Each ball keeps one coroutine in ballRoutines: leaving the trigger stops it and
 * re-entering resumes the same iterator. The expected ball count comes from the level manager,
 * through the GameController singleton, each time the component is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Hole : MonoBehaviour, IGoal
{
    public AnimationCurve curve = AnimationCurve.Linear(0, 0, 1, 1);
    public float time = 0.1f;
    public float threashold = 5f;
    public float positionError = 1f;

    int balls, ballsInside;
    Dictionary<Collider2D, IEnumerator> ballRoutines;

    AudioSource enteringSound;

    public delegate void LevelEnd();

    public event LevelEnd levelEnd;

    WaitForEndOfFrame endOfFrame = new WaitForEndOfFrame();
    WaitForFixedUpdate fixedUpdate = new WaitForFixedUpdate();

    void OnEnable()
    {
        ballsInside = 0;
        enteringSound = GetComponent<AudioSource>();
        balls = GameController.gameController.dataManager.levelManagerScript.GetNumberOfBalls();
        ballRoutines = new Dictionary<Collider2D, IEnumerator>();
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag(Tags.Ball))
        {
            StopCoroutine(ballRoutines[other]);
        }
    } // Zoming vo rupata lopticite

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag(Tags.Ball))
        {
            IEnumerator ie = null;
            // Starting a stored IEnumerator again continues from its last yield instead of
            // rerunning from the top.
            if (ballRoutines.TryGetValue(other, out ie))
            {
                StartCoroutine(ie);
            }
            else
            {
                ballRoutines.Add(other, BallInHole(other.attachedRigidbody));
                StartCoroutine(ballRoutines[other]);
            }
        }
    }

    public bool CheckEnd()
    {
        if (balls == ballsInside)
        {
            return true;
        }

        return false;
    }

    public IEnumerator BallInHole(Rigidbody2D rig2d)
    {
        bool translation = (rig2d.position.x - transform.position.x) * (rig2d.position.x - transform.position.x) +
            (rig2d.position.y - transform.position.y) * (rig2d.position.y - transform.position.y) <= positionError * positionError;
        // Squared values avoid square roots: with threashold 5 and positionError 1, the ball must
        // move slower than about 2.24 units per second and lie within 1 unit of the centre.
        while (rig2d.velocity.sqrMagnitude > threashold || !translation)
        {
            yield return fixedUpdate;
            translation = (rig2d.position.x - transform.position.x) * (rig2d.position.x - transform.position.x) +
            (rig2d.position.y - transform.position.y) * (rig2d.position.y - transform.position.y) <= positionError * positionError;
        }

        // The ball's parent must carry an IPiece, which is told the ball reached the goal before
        // the pull-in starts.
        rig2d.transform.parent.GetComponent<IPiece>().PieceAtGoal();

        Transform t = rig2d.transform;
        Vector2 startPos = rig2d.position;

        float timer = 0;
        enteringSound.Play();
        // The ball is counted before its animation ends, so CheckEnd in another ball's routine
        // already includes it.
        ballsInside++;
        // With the default clamped curve, the curve gives 1 once timer reaches time, and Lerp
        // lands exactly on the centre, ending the loop; with time 0.1 at 60 frames a second this
        // takes about six frames.
        while ((Vector2)t.position != (Vector2)transform.position)
        {
            t.position = Vector2.Lerp(startPos, transform.position, curve.Evaluate(timer/time));
            timer += Time.deltaTime;
            yield return endOfFrame;
        }

        if (CheckEnd())
        {
            // levelEnd is invoked directly, so a handler must be subscribed before the last ball
            // arrives.
            yield return new WaitForSeconds(0.25f);
            levelEnd();
        }
    }

    public void SetNumOfBallsInside(int bInside)
    {
        // Overrides the running count that CheckEnd compares with the expected number of balls.
        ballsInside = bInside;
    }
}
