/*
 * Sets this RectTransform's height to its parent's at Start, keeping width.
 */
using UnityEngine;
using UnityEngine.UI;

public class HandleSize : MonoBehaviour {

	void Start () {
        RectTransform rt = (RectTransform)transform;
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, ((RectTransform)transform.parent).rect.height);
	}
}
