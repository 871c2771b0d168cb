using System.Collections.Generic;
using UnityEngine;

//On a table: keeps the times of its moving obstacles in the save
public class AnimationsManager : MonoBehaviour
{
    public Animator[] animators;

    void Start()
    {
        Dictionary<string, float> times = GameController.gameController.dataManager.data.animationTimes;
        foreach (Animator animator in animators)
        {
            float time;
            if (times.TryGetValue(animator.name, out time))
            {
                animator.Play(0, 0, time);
            }
        }
    }

    public void SaveTimes()
    {
        foreach (Animator animator in animators)
        {
            GameController.gameController.dataManager.data.animationTimes[animator.name] = animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
        }
    }

    public void DeleteAnimations()
    {
        foreach (Animator animator in animators)
        {
            GameController.gameController.dataManager.data.animationTimes.Remove(animator.name);
        }
    }
}
