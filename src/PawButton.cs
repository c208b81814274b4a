/*
 * Inspector-wired UI handler that swaps between the normal and anger paw graphics, flags an
 * interaction request for the player and asks the core controller to pause.
 */
using UnityEngine;

public class PawButton : MonoBehaviour
{
	public static PawButton instance;

	public Joystick joystick;

	[SerializeField]
	private GameObject normalPaw;

	[SerializeField]
	private GameObject angerPaw;

	private void Awake()
	{
		instance = this;
	}

	public void SetPaw(bool action)
	{
		normalPaw.SetActive(!action);
		angerPaw.SetActive(action);
	}

	public void ActionRequired()
	{
		PlayerInteraction.instance.actionRequired = true;
	}

	public void PauseRequired()
	{
		CoreController.instance.Pause();
	}
}
