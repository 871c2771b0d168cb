using UnityEngine;

//On the root of the ball prefab, named "Ball_i" by LevelManager
public class Ball : MonoBehaviour, IPiece
{
    public void PieceAtGoal()
    {
        // The flag keeps the ball hidden when the level is resumed.
        GameController.gameController.dataManager.data.disabledBalls[int.Parse(name.Split('_')[1])] = true;
        transform.FindChild("BallRigidBody").GetComponent<Collider2D>().enabled = false;
    }
}
