/*
 * A hiding spot: activating it swaps the empty visual for the occupied one and turns on the
 * player's stealth ability. Update cancels it as soon as the player can move and actually moves.
 * Cancelling restores the visuals, turns stealth off and closes all three prompt windows.
 */
using UnityEngine;

public class StealthInteraction : InteractionElement
{
	[SerializeField]
	private GameObject emptyElement;

	[SerializeField]
	private GameObject fullAnimElement;

	private bool inAction;

	private void Start()
	{
		emptyElement.SetActive(true);
		fullAnimElement.SetActive(false);
	}

	private void Update()
	{
		if (inAction && PlayerMovement.instance.CanMove() && PlayerMovement.instance.PlayerMakeSomeMovement())
		{
			EmergencyDeactivateElement();
		}
	}

	public override void ActivateElement()
	{
		if (!inAction)
		{
			if (UIController.instance != null)
			{
				UIController.instance.pressAction.CloseWindow();
				UIController.instance.progressAction.SetWindowPosition(new Vector3(transform.position.x, transform.position.y + 3f, transform.position.z));
			}
			PlayerMovement.instance.UseStealthAbility(true);
			emptyElement.SetActive(false);
			fullAnimElement.SetActive(true);
			inAction = true;
		}
	}

	public override void OnTriggerStay(Collider other)
	{
		base.OnTriggerStay(other);
		// While this is the player's current element and full stealth is not yet reached, the
		// press prompt is reopened on every trigger contact tick.
		if (PlayerInteraction.instance.GetInteractionElement() == this && !PlayerMovement.instance.IsInFullStealth() && UIController.instance != null)
		{
			UIController.instance.pressAction.OpenWindow();
		}
	}

	public override void EmergencyDeactivateElement()
	{
		inAction = false;
		if (UIController.instance != null)
		{
			UIController.instance.pressAction.CloseWindow();
			UIController.instance.progressAction.CloseWindow();
			UIController.instance.componentRequired.CloseWindow();
		}
		PlayerMovement.instance.UseStealthAbility(false);
		emptyElement.SetActive(true);
		fullAnimElement.SetActive(false);
	}
}
