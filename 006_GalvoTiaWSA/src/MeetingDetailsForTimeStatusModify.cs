/*
 * Serializable holder that pairs a meeting status with a duration and a final time, read and
 * changed through plain get and set methods.
 */
using System;
using GalvoTia.Interfaces.Items;
using GalvoTia.Utilities.Other;

namespace GalvoTia.WSA
{
	#region Details of Meeting Classes
	[Serializable()]
	public class MeetingDetailsForTimeStatusModify
	{
		private eMeetingStatus status;
		private int duration;
		private UTCDateTime finalTime;

		/// <summary>
		/// Only the status is set here, so duration stays 0 and the final time null until their
		/// setters run.
		/// </summary>
		public MeetingDetailsForTimeStatusModify(eMeetingStatus meetingStatus)
		{
			status = meetingStatus;
		}
		public eMeetingStatus GetMeetingStatus()
		{
			return status;
		}
		public int GetDuration()
		{
			return duration;
		}
		public UTCDateTime GetFinalTime()
		{
			return finalTime;
		}
		public void SetDuration (int meetingDuration)
		{
			duration=meetingDuration;
		}
		public void SetFinalTime (UTCDateTime meetingFinalTime)
		{
			finalTime = meetingFinalTime;
		}
		public void SetMeetingStatus(eMeetingStatus meetingStatus)
		{
			status = meetingStatus;
		}
	}

	#endregion
}
