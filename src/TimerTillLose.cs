/*
 * A countdown to losing that stays idle until ActivateAndSetTimer arms it and runs only while the
 * core controller allows pausing. It shows the remaining time as minutes and seconds, and at zero
 * it stops the player's actions and opens the lose menu.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TimerTillLose : MonoBehaviour
{
	public static TimerTillLose instance;

	[SerializeField]
	private float timeInSeconds;

	[SerializeField]
	private Text timerText;

	private bool done = true;

	private void Awake()
	{
		instance = this;
	}

	private void FixedUpdate()
	{
		if (CoreController.instance != null && CoreController.instance.pauseAvalable)
		{
			Timer();
		}
	}

	public void ActivateAndSetTimer(float time)
	{
		timeInSeconds = time;
		done = false;
	}

	private void Timer()
	{
		if (!done)
		{
			if (timeInSeconds > 0f)
			{
				timeInSeconds -= Time.deltaTime;
				// With 75.4 seconds left this shows 01:15.
				timerText.text = TimeSpan.FromSeconds(timeInSeconds).ToString("mm\\:ss");
				return;
			}
			if (Player.instance != null)
			{
				Player.instance.stopAllActions = true;
			}
			if (UIController.instance != null)
			{
				UIController.instance.LoseMenu(true);
			}
			done = true;
		}
	}

	public void StopTimer()
	{
		done = true;
	}
}
