using UnityEngine;
using UnityEngine.Advertisements;

public class AdManager : MonoBehaviour
{
    public LevelManager levelManager;

    public void ShowInterstitial()
    {
        if (Advertisement.IsReady())
        {
            Advertisement.Show(new ShowOptions { resultCallback = HandleShowResult });
        }
        else
        {
            levelManager.AdFinished();
        }
    }

    void HandleShowResult(ShowResult result)
    {
        Debug.Log("Unity Ads result: " + result);
        levelManager.AdFinished();
    }
}
