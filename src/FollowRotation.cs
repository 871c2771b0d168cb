using UnityEngine;

public class FollowRotation : MonoBehaviour {

    public Transform target;

	// Update is called once per frame
	void LateUpdate ()
    {
        transform.rotation = target.rotation;
	}
}
