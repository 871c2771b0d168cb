using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//This script is been used on the door button toggle in both the menu and the levels scene
public class ExitApplication : MonoBehaviour
{
    public Animator doorAnimator;
    Toggle toggle;

    IEnumerator Start()
    {
        toggle = GetComponent<Toggle>();
        yield return new WaitForSeconds(0.5f);

        toggle.isOn = true;
    }

    public void Exit(bool state)
    {
        if (state)
        {
            doorAnimator.SetBool("Power", true);
            doorAnimator.updateMode = AnimatorUpdateMode.Normal; //za normal door open
        }
        else
        {
            Debug.Log("Exit application true");
            //Prevent from multiple hit exit
            toggle.interactable = false;
            doorAnimator.updateMode = AnimatorUpdateMode.UnscaledTime; //za kiga pauzirame da vidime kak radi
            doorAnimator.SetBool("Power", false);
            doorAnimator.SetBool("Open", false);
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (ChartboostSDK.CBExternal.onBackPressed())
            {
                return;
            }
            toggle.isOn = false;
            Exit(false);
        }
    }
}
