/*
 * Sets showAlert when a child avatar's current time falls outside its allowed start–end range, but
 * only in scenes whose names contain "carpick" or "dashboard", ignoring case; in any other scene
 * the alert is cleared.
 */
using System;
using UnityEngine;

public class HourCheck : MonoBehaviour 
{
	public bool showAlert;
	public UserAvatar avatarInfo;

	void OnLevelWasLoaded(int level)
	{
	}
	
	void CheckHour()
	{
		if(Application.loadedLevelName.ToLower().Contains("carpick") || Application.loadedLevelName.ToLower().Contains("dashboard"))
		{
			string startTime = string.Empty;
			string endTime = string.Empty;
			DateTime currentStartTime = new DateTime();
			DateTime currentEndTime = new DateTime();
			DateTime currentTime = DateTime.Now;

			if(avatarInfo == null)
				avatarInfo = GetComponentInChildren<UserAvatar>();

			// Parent avatars, or children whose time settings have useTimeRange off, leave
			// showAlert as it was.
			if(avatarInfo != null && !avatarInfo.isParent)
			{
				if(avatarInfo.childInfo.timeSettings.useTimeRange)
				{
					startTime = avatarInfo.childInfo.timeSettings.startTime;
					endTime = avatarInfo.childInfo.timeSettings.endTime;

					currentStartTime = DateTime.Parse(startTime);
					currentEndTime = DateTime.Parse(endTime);

					// Both bounds are exclusive, so a time exactly at the start or the end raises
					// the alert.
					if(currentTime > currentStartTime && currentTime < currentEndTime)
					{
						showAlert = false;
					}
					else
					{
						showAlert = true;
					}
				}
			}
		}
		else
		{
			showAlert = false;
		}
	}
}
