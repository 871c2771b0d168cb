using UnityEngine;

//On the GameController object: hands the keyboard input to every script that needs user input
public class UserInputProvider : MonoBehaviour
{
    void Start()
    {
        foreach (MonoBehaviour behaviour in FindObjectsOfType<MonoBehaviour>())
        {
            IRequireUserInput receiver = behaviour as IRequireUserInput;
            if (receiver != null)
            {
                receiver.InputProxy = new KeyboardUserInput();
            }
        }
    }
}
