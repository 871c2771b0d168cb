/*
 * Quits the application from a door Animator: Exit checks the Animator's flags, then a coroutine
 * saves the game data, waits half a second and quits.
 */
using UnityEngine;
using System.Collections;

public class ExitAnimEvent : MonoBehaviour {

    Animator anim;

	// Use this for initialization
	void Start () {
	
        anim = GetComponent<Animator>();

	}

    public void Exit()
    {
        if (!anim.GetBool("Power") && !anim.GetBool("First Open"))
        {
            Debug.Log("start WaitAndExit()");
            if (!anim.GetBool("Exiting"))
            {
                // Exiting is set before the coroutine starts, so repeated calls cannot save and
                // quit twice.
                anim.SetBool("Exiting", true);
                StartCoroutine(WaitAndExit());
            }
        }
    }

    IEnumerator WaitAndExit()
    {
        float timeElapsed = 0;
		
        GameController.gameController.dataManager.Save();
        // Unscaled time keeps the wait running even while timeScale is 0.
        while (timeElapsed < 0.5f)
        {
			timeElapsed += Time.unscaledDeltaTime;

            yield return null;
        }

        Debug.Log("Application.Quit");
        Application.Quit();
    }
}
