using UnityEngine;

namespace UnityStandardAssets.Utility
{
    public class FollowTarget : MonoBehaviour
    {
        // The target we are following
        public Transform target;
        // The offset relative to the target
        public Vector3 offset = new Vector3(0f, 7.5f, 0f);

        // Update is called once per frame
        private void LateUpdate()
        {
            // Set the position to that of the target plus the offset
            transform.position = target.position + offset;
        }
    }
}
