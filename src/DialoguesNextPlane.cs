/*
 * Advances the shared dialogue to its next line when the first joystick button is pressed.
 */
using UnityEngine;
public class DialoguesNextPlane : MonoBehaviour
{
	public DialoguesNextPlane()
	{
	}

	public void Update()
    {
        // GetKeyDown is true only on the frame the button goes down, so holding it advances just
        // once.
        if (Input.GetKeyDown(KeyCode.JoystickButton0))
        {
            Dialogues.instance.NextDialogue();
        }
    }
}
