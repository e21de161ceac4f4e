using UnityEngine;

using Prime31;

#if UNITY_IOS
    using peltaVia.IOS.GameCenter;
    using GCAchievement = peltaVia.IOS.GameCenter.GKAchievement;
    using GCScore = peltaVia.IOS.GameCenter.GKScore;
#endif

public class IDGameCenterWrapperiOS : IDGameCenterWrapper
{
	#region game_center
		#if UNITY_IOS
	//#region events

	protected override void AddGameCenterListener()
	{
		GameCenter.OnLoggedInEvent						+=	EvLogInSuccess;
		GameCenter.OnLoggedOutEvent						+=	EvLogOutSuccess;
		GameCenter.OnLoggedInErrorEvent					+=	EvPlayerLogInFailed;
		GameCenter.OnFriendsLoadedEvent					+=	EvRetrieveFriendsSuccess;
		GameCenter.OnFriendsLoadFailedEvent				+=	EvRetrieveFriendsFailed;
		GameCenter.OnPhotoLoadedEvent					+=	EvLoadUserAvatarSuccess;
		GameCenter.OnPhotoLoadFailedEvent				+=	EvLoadUserAvatarFailed;
		GameCenter.OnScoreSubmittedEvent				+=	EvReportScoreSuccess;
		GameCenter.OnScoreSubmitFailedEvent				+=	EvReportScoreFailed;
		GameCenter.OnScoresLoadedEvent					+=	EvRetrieveLocalPlayerScoreResponse;
		GameCenter.OnScoresLoadFailedEvent				+=	EvRetrieveLocalPlayerScoreFailed;
		GameCenter.OnUsersLoadFailedEvent				+=	EvRetrieveUsersDataFailed;
		GameCenter.OnAchievementSubmittedEvent			+=	EvAwardAchievementSucceeded;
		GameCenter.OnAchievementSubmitFailedEvent		+=	EvAwardAchievementFailed;
		GameCenter.OnAchievementsRefreshedEvent			+=	EvAchievementInitialized;
		GameCenter.OnAchievementsResetEvent				+=	EvAchievementsReset;
		GameCenter.OnChallengesCancelledEvent			+=	EvChallengesCancelled;
		GameCenter.ratingCompleteBehavior				+=	EvRateAppComplete;
	}

	protected override void RemoveGameCenterListener()
	{
		GameCenter.OnLoggedInEvent						-=	EvLogInSuccess;
		GameCenter.OnLoggedOutEvent						-=	EvLogOutSuccess;
		GameCenter.OnLoggedInErrorEvent					-=	EvPlayerLogInFailed;
		GameCenter.OnFriendsLoadedEvent					-=	EvRetrieveFriendsSuccess;
		GameCenter.OnFriendsLoadFailedEvent				-=	EvRetrieveFriendsFailed;
		GameCenter.OnPhotoLoadedEvent					-=	EvLoadUserAvatarSuccess;
		GameCenter.OnPhotoLoadFailedEvent				-=	EvLoadUserAvatarFailed;
		GameCenter.OnScoreSubmittedEvent				-=	EvReportScoreSuccess;
		GameCenter.OnScoreSubmitFailedEvent				-=	EvReportScoreFailed;
		GameCenter.OnScoresLoadedEvent					-=	EvRetrieveLocalPlayerScoreResponse;
		GameCenter.OnScoresLoadFailedEvent				-=	EvRetrieveLocalPlayerScoreFailed;
		GameCenter.OnUsersLoadFailedEvent				-=	EvRetrieveUsersDataFailed;
		GameCenter.OnAchievementSubmittedEvent			-=	EvAwardAchievementSucceeded;
		GameCenter.OnAchievementSubmitFailedEvent		-=	EvAwardAchievementFailed;
		GameCenter.OnAchievementsRefreshedEvent			-=	EvAchievementInitialized;
		GameCenter.OnAchievementsResetEvent				-=	EvAchievementsReset;
		GameCenter.OnChallengesCancelledEvent			-=	EvChallengesCancelled;
		GameCenter.ratingCompleteBehavior				-=	EvRateAppComplete;
	}

	//#endregion
	#endif

    #endregion
}
