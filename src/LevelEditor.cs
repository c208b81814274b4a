/*
 * Drives a level as an ordered list of steps set up in the inspector. Each FixedUpdate the current
 * step's conditions are evaluated, and when every one holds, actionID moves to the next step.
 * Entering a step enables listed rooms, locks or frees player movement and may teleport the
 * player; Initialize does the same for the starting step after deactivating rooms that level data
 * marks inactive and starting the lose timer. Each condition class reports true when left
 * unconfigured, so an empty step passes at once, and after the last step the player wins and this
 * component disables itself.
 */
using System;
using UnityEngine;

public class LevelEditor : MonoBehaviour
{
	[Serializable]
	public class MainAction
	{
		[Serializable]
		public class ActionControl
		{
			[Serializable]
			public class SpecificObjectPosition
			{
				[Serializable]
				public class ObjectsPos
				{
					public GameObject from;

					public GameObject to;
				}

				public ObjectsPos[] objs;

				private bool done;

				/// <summary>
				/// Copies each from object onto its to object's position once; pairs with a missing
				/// end are skipped, and done turns later calls into no-ops, empty array included.
				/// </summary>
				public void SetPos()
				{
					if (done)
					{
						return;
					}
					if (objs != null && objs.Length != 0)
					{
						for (int i = 0; i < objs.Length; i++)
						{
							if (objs[i].from != null && objs[i].to != null)
							{
								objs[i].from.transform.position = objs[i].to.transform.position;
							}
						}
					}
					done = true;
				}
			}

			[Serializable]
			public class WaitForAIToCompleteArrayOfActions
			{
				public AI_InteractionElement[] required;

				/// <summary>
				/// True when every listed AI element has completed at least once; an empty array
				/// passes.
				/// </summary>
				public bool CheckOnComplete()
				{
					if (required.Length != 0)
					{
						for (int i = 0; i < required.Length; i++)
						{
							if (!required[i].completeAtLeastOnce)
							{
								return false;
							}
						}
						return true;
					}
					return true;
				}
			}

			[Serializable]
			public class SpecificObjectActivation
			{
				public GameObject[] obj;

				/// <summary>
				/// Shared with the deactivation subclass, which sets it to false before the base
				/// runs.
				/// </summary>
				protected bool objAct = true;

				private float timer;

				private bool active;

				/// <summary>
				/// The first call sets every non-null object active according to objAct; timer
				/// starts at zero, so the call reports true as soon as activation has run, and an
				/// empty array also returns true.
				/// </summary>
				public virtual bool Action()
				{
					if (obj.Length != 0)
					{
						if (!active)
						{
							for (int i = 0; i < obj.Length; i++)
							{
								if (obj[i] != null)
								{
									obj[i].SetActive(objAct);
								}
							}
							active = true;
						}
						timer -= Time.deltaTime;
						if (timer <= 0f)
						{
							return true;
						}
						return false;
					}
					return true;
				}
			}

			[Serializable]
			public class SpecificObjectDeactivation : SpecificObjectActivation
			{
				public override bool Action()
				{
					objAct = false;
					return base.Action();
				}
			}

			[Serializable]
			public class CameraFollow
			{
				public Transform target;

				public float timer;

				public float smooth = 3f;

				private bool activate;

				/// <summary>
				/// Points the camera at target with the given smoothing once, then counts timer
				/// down each call, so the step can end only after timer seconds; timer 2 at a 0.02
				/// s physics step takes about 100 calls. A null target passes at once.
				/// </summary>
				public bool SetCameraTarget()
				{
					if (target == null)
					{
						return true;
					}
					if (!activate)
					{
						CameraController.instance.SetTarget(target);
						CameraController.instance.SetSmooth(smooth);
						activate = true;
					}
					timer -= Time.deltaTime;
					if (timer <= 0f)
					{
						return true;
					}
					return false;
				}
			}

			[Serializable]
			public class AIAngerCount
			{
				public EnemyNPC_AI ai;

				public int requiredCount;

				public bool Count()
				{
					// A required count of zero or less, or no AI, counts as satisfied.
					if (requiredCount <= 0 || ai == null)
					{
						return true;
					}
					if (ai.AngerCount() >= requiredCount)
					{
						return true;
					}
					return false;
				}
			}

			[Serializable]
			public class WaitTillAIStartSpecificAction
			{
				public EnemyNPC_AI ai;

				public AI_InteractionElement actionRequired;

				public bool CheckAction()
				{
					// Not latched: the AI must be on the required element on the same tick as
					// every other condition of the step.
					if (ai == null || actionRequired == null)
					{
						return true;
					}
					if (ai.currentElement == actionRequired)
					{
						return true;
					}
					return false;
				}
			}

			[Serializable]
			public class ChangeAIAction
			{
				public Basic_AI ai;

				public AI_InteractionElement[] newActions;

				public bool actionsLoop;

				public bool waitUntilActionListDone;

				private bool activate;

				public float animationSpeed;

				public float movementSpeed;

				/// <summary>
				/// The first call cuts the AI's current interaction, installs newActions with the
				/// loop flag and starts the next action; later calls only check completion.
				/// </summary>
				public bool SetAIAction()
				{
					if (ai == null)
					{
						return true;
					}
					if (!activate)
					{
						ai.EndInteractionImmidiadly();
						ai.SetNewActionArray(newActions, actionsLoop);
						ai.SetNextAction(true);
						// movementSpeed is applied only when animationSpeed is positive too; zero
						// or negative values leave the AI's speeds unchanged.
						if (animationSpeed > 0f)
						{
							ai.maxSpeed = animationSpeed;
							if (movementSpeed > 0f)
							{
								ai.movementSpeed = movementSpeed;
							}
						}
						activate = true;
					}
					if (waitUntilActionListDone)
					{
						if (ai.InteractionsComplete())
						{
							return true;
						}
					}
					else
					{
						return true;
					}
					return false;
				}
			}

			[Serializable]
			public class BreakObjectsAwait
			{
				public Destruction[] breakRequired;

				/// <summary>
				/// Every listed object must report broken; all entries are checked rather than
				/// stopping at the first failure, and an empty array passes.
				/// </summary>
				public bool CheckDestruction()
				{
					bool result = true;
					for (int i = 0; i < breakRequired.Length; i++)
					{
						if (!breakRequired[i].IsBroken())
						{
							result = false;
						}
					}
					return result;
				}
			}

			[Serializable]
			public class RepareBrokenObjectsAwait
			{
				public Destruction[] repareRequired;

				/// <summary>
				/// An entry counts only when IsBroken() is true and its broken field is false; any
				/// other combination fails. A null or empty array passes.
				/// </summary>
				public bool CheckRepairs()
				{
					bool result = true;
					if (repareRequired != null && repareRequired.Length != 0)
					{
						for (int i = 0; i < repareRequired.Length; i++)
						{
							if (repareRequired[i].IsBroken())
							{
								if (repareRequired[i].broken)
								{
									result = false;
								}
							}
							else
							{
								result = false;
							}
						}
					}
					return result;
				}
			}

			[Serializable]
			public class PlayerFullStealthAwait
			{
				public bool stealthAwait;

				public bool CheckStealth()
				{
					if (!stealthAwait)
					{
						return true;
					}
					if (PlayerMovement.instance != null && PlayerMovement.instance.IsInFullStealth())
					{
						return true;
					}
					return false;
				}
			}

			[Serializable]
			public class EnterSpecificRoom
			{
				public Room requiredRoom;

				public bool CheckRoom()
				{
					if (requiredRoom == null)
					{
						return true;
					}
					if (PlayerMovement.instance.PlayerRoom() == requiredRoom)
					{
						return true;
					}
					return false;
				}
			}

			[Serializable]
			public class EnterSpecificRoomPool
			{
				public Room[] requiredRoom;

				public bool CheckRoom()
				{
					if (requiredRoom == null || requiredRoom.Length == 0)
					{
						return true;
					}
					for (int i = 0; i < requiredRoom.Length; i++)
					{
						if (PlayerMovement.instance.PlayerRoom() == requiredRoom[i])
						{
							return true;
						}
					}
					return false;
				}
			}

			[Serializable]
			public class WaitElementInInventory
			{
				public string inventoryName;

				public string nameSet;

				/// <summary>
				/// nameSet is filled through SetName from the level editor; with inventoryName
				/// "key" the check fails until SetName("key") is called.
				/// </summary>
				public bool CheckName()
				{
					if (inventoryName == "")
					{
						return true;
					}
					if (inventoryName == nameSet)
					{
						return true;
					}
					return false;
				}

				public void SetName(string checkName)
				{
					nameSet = checkName;
				}
			}

			[Serializable]
			public class WaitActionComplete
			{
				public InventoryAction action;

				public bool ActionIsComplete()
				{
					if (action == null)
					{
						return true;
					}
					if (action.IsComplete())
					{
						return true;
					}
					return false;
				}
			}

			[Serializable]
			public class EnableSomeRooms
			{
				public Room[] roomsToEnable;

				/// <summary>
				/// Initializes and activates each room in rooms that also appears in roomsToEnable;
				/// the break stops the inner search after the first match.
				/// </summary>
				public void ActivateRooms(Room[] rooms)
				{
					if (rooms != null && roomsToEnable != null && rooms.Length != 0 && roomsToEnable.Length != 0)
					{
						for (int i = 0; i < rooms.Length; i++)
						{
							for (int j = 0; j < roomsToEnable.Length; j++)
							{
								if (rooms[i] == roomsToEnable[j])
								{
									rooms[i].InitializeRoom();
									rooms[i].MakeRoomActive();
									break;
								}
							}
						}
					}
				}
			}

			[Serializable]
			public class WaitSomeTime
			{
				public float timer;

				/// <summary>
				/// Counts down only while positive, so the wait starts on the first tick the step
				/// is evaluated.
				/// </summary>
				public bool WaitTime()
				{
					if (timer > 0f)
					{
						timer -= Time.deltaTime;
						return false;
					}
					return true;
				}
			}

			[Serializable]
			public class TeleportPlayerToDifferentRoom
			{
				public Room room;

				public Transform point;

				public void Teleport()
				{
					// Keeps the player's current z and moves only in X and Y, then tells movement
					// the player now starts in room; nothing happens if any reference is missing.
					if (room != null && point != null && Player.instance != null)
					{
						Vector3 position = point.position;
						position.z = Player.instance.transform.position.z;
						Player.instance.transform.position = position;
						PlayerMovement.instance.SetStartRoom(room);
					}
				}
			}

			public string actionName;

			/// <summary>
			/// When false, entering this step stops the player, and mid-level it also closes the
			/// action prompts.
			/// </summary>
			public bool playerMovementEnable = true;

			public EnableSomeRooms enableSomeRooms;

			[Space(5f)]
			public CameraFollow cameraFollowCommand;

			public SpecificObjectActivation activeObjects;

			public SpecificObjectDeactivation deactiveObjects;

			public SpecificObjectPosition changeObjectPositions;

			[Space(5f)]
			[Header("AI")]
			public WaitForAIToCompleteArrayOfActions waitForActionsDone;

			public WaitTillAIStartSpecificAction aiSpecificActionCheck;

			public AIAngerCount aiAngerCount;

			public ChangeAIAction aiAction;

			public BreakObjectsAwait breakObjectsAwait;

			public RepareBrokenObjectsAwait repareBrokenObjectsAwait;

			public PlayerFullStealthAwait playerFullStealthAwait;

			public EnterSpecificRoom playerEnterSpecificRoom;

			public EnterSpecificRoomPool playerEnterRoomInArray;

			public WaitElementInInventory waitElementInInventory;

			public WaitActionComplete waitActionToComplete;

			[Space(5f)]
			public TeleportPlayerToDifferentRoom teleportPlayerToAnotherRoom;

			[Space(5f)]
			public WaitSomeTime waitSomeTime;
		}

		public ActionControl[] miniActions;
	}

	public static LevelEditor instance;

	[SerializeField]
	private LevelData levelData;

	[SerializeField]
	private MainAction gameplay;

	/// <summary>
	/// Index of the current step; serialized, so a level can start partway through the list.
	/// </summary>
	[SerializeField]
	private int actionID;

	private bool gameComplete;

	private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		Initialize();
	}

	private void FixedUpdate()
	{
		LevelGameplayControl();
	}

	/// <summary>
	/// Movement and teleport for the starting step are skipped when the player's movement component
	/// is absent or disabled.
	/// </summary>
	public void Initialize()
	{
		RoomCalculations();
		if (actionID < gameplay.miniActions.Length)
		{
			MainAction.ActionControl actionControl = gameplay.miniActions[actionID];
			actionControl.enableSomeRooms.ActivateRooms(GetComponentsInChildren<Room>());
			if (PlayerMovement.instance != null && PlayerMovement.instance.isActiveAndEnabled)
			{
				PlayerMovement.instance.MakePlayerStop(!actionControl.playerMovementEnable);
				actionControl.teleportPlayerToAnotherRoom.Teleport();
			}
		}
	}

	/// <summary>
	/// The next step's entry effects run on the same tick the previous step ends, and its
	/// conditions are first checked on the following tick. Once actionID runs past the list, the
	/// next call triggers the win and disabling the component stops FixedUpdate.
	/// </summary>
	public void LevelGameplayControl()
	{
		if (actionID < gameplay.miniActions.Length)
		{
			MainAction.ActionControl actionControl = gameplay.miniActions[actionID];
			if (SetAndCalculateAllActionData(actionControl))
			{
				actionID++;
				if (actionID < gameplay.miniActions.Length)
				{
					actionControl = gameplay.miniActions[actionID];
					actionControl.enableSomeRooms.ActivateRooms(GetComponentsInChildren<Room>());
					if (PlayerMovement.instance != null && PlayerMovement.instance.isActiveAndEnabled)
					{
						PlayerMovement.instance.MakePlayerStop(!actionControl.playerMovementEnable);
						if (!actionControl.playerMovementEnable && UIController.instance != null)
						{
							UIController.instance.pressAction.CloseWindow();
							UIController.instance.progressAction.CloseWindow();
						}
						actionControl.teleportPlayerToAnotherRoom.Teleport();
					}
				}
			}
		}
		else
		{
			LevelComplete();
			enabled = false;
		}
	}

	/// <summary>
	/// Writes to the current step only, so a name given before the waiting step becomes current is
	/// not carried over.
	/// </summary>
	public void CheckInventoryElementAsRequired(string elementName)
	{
		gameplay.miniActions[actionID].waitElementInInventory.SetName(elementName);
	}

	/// <summary>
	/// Every check is stored in a local before the combined test, so all timers, latches and side
	/// effects advance on each tick even when another condition already fails.
	/// </summary>
	private bool SetAndCalculateAllActionData(MainAction.ActionControl control)
	{
		bool cameraDone = control.cameraFollowCommand.SetCameraTarget();
		bool aiActionDone = control.aiAction.SetAIAction();
		bool objectsBroken = control.breakObjectsAwait.CheckDestruction();
		bool objectsRepaired = control.repareBrokenObjectsAwait.CheckRepairs();
		bool stealthReached = control.playerFullStealthAwait.CheckStealth();
		bool timeWaited = control.waitSomeTime.WaitTime();
		bool roomEntered = control.playerEnterSpecificRoom.CheckRoom();
		bool roomInPoolEntered = control.playerEnterRoomInArray.CheckRoom();
		bool elementInInventory = control.waitElementInInventory.CheckName();
		bool actionComplete = control.waitActionToComplete.ActionIsComplete();
		bool angerCountReached = control.aiAngerCount.Count();
		bool aiActionStarted = control.aiSpecificActionCheck.CheckAction();
		bool aiActionsDone = control.waitForActionsDone.CheckOnComplete();
		control.activeObjects.Action();
		control.deactiveObjects.Action();
		control.changeObjectPositions.SetPos();
		if (cameraDone && aiActionDone && objectsBroken && stealthReached && timeWaited && roomEntered && elementInInventory && actionComplete && angerCountReached && aiActionStarted && aiActionsDone && objectsRepaired && roomInPoolEntered)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Level data entries are matched to child rooms by GameObject name, not reference. Inactive
	/// matches are initialized first so their door list is filled, then hidden.
	/// </summary>
	private void RoomCalculations()
	{
		Room[] rooms = GetComponentsInChildren<Room>();
		if (TimerTillLose.instance != null)
		{
			TimerTillLose.instance.ActivateAndSetTimer(levelData.timerTillLose);
		}
		for (int i = 0; i < levelData.level.Length; i++)
		{
			Room room = levelData.level[i].room;
			for (int j = 0; j < rooms.Length; j++)
			{
				if (rooms[j].name == room.name && !levelData.level[i].activeOnLevel)
				{
					rooms[j].InitializeRoom();
					rooms[j].MakeRoomUnactive();
				}
			}
		}
	}

	public void LevelComplete()
	{
		Player.instance.Win();
	}
}
