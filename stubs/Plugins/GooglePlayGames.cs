// Stand-in for the Google Play Games plug-in: only the types the game's sources name.
namespace GooglePlayGames.BasicApi.Multiplayer
{
	/// <summary>An invitation to a multiplayer match (named by InvitationReceivedDelegate only).</summary>
	public class Invitation
	{
	}
}

namespace GooglePlayGames.BasicApi.SavedGame
{
	/// <summary>Outcome of a saved-game request (present so the namespace exists).</summary>
	public enum SavedGameRequestStatus
	{
		Success = 1,
		TimeoutError = -1,
		InternalError = -2,
		AuthenticationError = -3,
		BadInputError = -4
	}
}
