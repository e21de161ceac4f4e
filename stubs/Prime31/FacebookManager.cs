// Stand-in for the Prime31 Facebook plugin (Android), FacebookManager: the events through which the
// session calls of FacebookAndroid answer.
using System;

namespace Prime31
{
	/// <summary>The Facebook plugin's session answers.</summary>
	public static class FacebookManager
	{
		public static event Action sessionOpenedEvent;
		public static event Action<P31Error> loginFailedEvent;
		public static event Action reauthorizationSucceededEvent;
		public static event Action<P31Error> reauthorizationFailedEvent;

		internal static void FireSessionOpened()
		{
			if (sessionOpenedEvent != null)
			{
				sessionOpenedEvent();
			}
		}

		internal static void FireReauthorizationSucceeded()
		{
			if (reauthorizationSucceededEvent != null)
			{
				reauthorizationSucceededEvent();
			}
		}

		internal static void FireReauthorizationFailed(P31Error error)
		{
			if (reauthorizationFailedEvent != null)
			{
				reauthorizationFailedEvent(error);
			}
		}
	}
}
