/*
 * Removes the scene object named ForegroundCanvas, found by name.
 */
using UnityEngine;

public class DestroyFadeout : MonoBehaviour {

    public void DetroyFadeourCanvasSelf()
    {
        Destroy(GameObject.Find("ForegroundCanvas"));
    }
}
