/*
 * An interaction point that consumes a required inventory item. When activated, it asks the
 * inventory system whether the player's item fits this action. On success it closes the prompts,
 * releases the player's interaction slot and starts a timed completion. The completion coroutine
 * can play a named player animation and turn the player's body toward the completed object, then
 * waits delay seconds and frees movement. Finally it swaps the default object for the completed
 * one, updates AI logic, plays the inherited audio source and grants an optional reward item; the
 * complete flag set there stops further trigger prompts and is read through IsComplete.
 */
using System.Collections;
using UnityEngine;

public class InventoryAction : InteractionElement
{
	public string requiredName;

	public string specificAnimationPlay;

	public float delay;

	public bool lookRotationRequired;

	public float y_angle;

	[SerializeField]
	private Transform defaultObj;

	[SerializeField]
	private Transform completedObj;

	public bool changeLogicOnNewByList;

	[SerializeField]
	private InventoryElement addToInventory;

	private bool complete;

	private void Update()
	{
	}

	public void AddElementToInventory()
	{
		if (addToInventory != null)
		{
			InventorySystem.instance.AddElementToInventory(addToInventory);
		}
	}

	public override void ActivateElement()
	{
		// The inventory system decides success for this action; on failure the player's current
		// action is stopped and nothing is marked complete.
		if (InventorySystem.instance.CheckInventoryAction(this))
		{
			UIController.instance.pressAction.CloseWindow();
			UIController.instance.componentRequired.CloseWindow();
			PlayerInteraction.instance.SetInteractionElement(null);
			StartCoroutine(CompleteRoutine());
		}
		else
		{
			PlayerInteraction.instance.StopAction();
		}
	}

	public override void OnTriggerStay(Collider other)
	{
		// Once completed, trigger contact no longer reaches the base handler, so the prompt is not
		// offered again.
		if (!complete)
		{
			base.OnTriggerStay(other);
		}
	}

	public override void OpenUI()
	{
		// The required-item window floats 2 units above this object and shows the sprite looked up
		// by requiredName.
		UIController.instance.componentRequired.SetWindowPosition(new Vector3(transform.position.x, transform.position.y + 2f, transform.position.z));
		UIController.instance.componentRequired.SetRequiredAvatar(UIController.instance.GetInventorySprite(requiredName));
		UIController.instance.componentRequired.OpenWindow();
	}

	public bool IsComplete()
	{
		return complete;
	}

	private void Complete()
	{
		if (defaultObj != null)
		{
			defaultObj.gameObject.SetActive(false);
		}
		completedObj.gameObject.SetActive(true);
		InventorySystem.instance.InventoryEmptyness();
		if (!changeLogicOnNewByList)
		{
			ChangeAIElementLogic();
		}
		else
		{
			ChangeLogicByList();
		}
		if (!source.isPlaying && source.clip != null)
		{
			source.Play();
		}
		complete = true;
		AddElementToInventory();
	}

	public void HideElement()
	{
		completedObj.gameObject.SetActive(false);
	}

	private IEnumerator CompleteRoutine()
	{
		if (specificAnimationPlay != "")
		{
			PlayerMovement.instance.MakePlayerStop(true);
			PlayerMovement.instance.InteractionAnimations(specificAnimationPlay);
		}
		if (lookRotationRequired)
		{
			PlayerMovement.instance.MakePlayerRotate(false);
			// Setting the body's z to the object's z keeps the look direction in the XY plane;
			// only the resulting yaw plus the y_angle offset is applied to the body.
			Vector3 bodyPosition = PlayerMovement.instance.body.transform.position;
			bodyPosition.z = completedObj.transform.position.z;
			Vector3 eulerAngles = Quaternion.LookRotation(bodyPosition - completedObj.position).eulerAngles;
			PlayerMovement.instance.body.transform.localEulerAngles = new Vector3(0f, eulerAngles.y + y_angle, 0f);
		}
		yield return new WaitForSeconds(delay);
		// These two calls run after every delay, whether or not the branches above changed the
		// player's state.
		PlayerMovement.instance.MakePlayerRotate(true);
		PlayerMovement.instance.MakePlayerStop(false);
		Complete();
	}
}
