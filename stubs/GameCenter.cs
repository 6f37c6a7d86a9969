// Stand-in for the Game Center plug-in (a sign-in service): the player is never signed in, so no
// leaderboard is shown.
public enum GameCenterLeaderboardTimeScope { Today, Week, AllTime }

public static class GameCenterBinding
{
	public static bool isPlayerAuthenticated() { return false; }
	public static void showLeaderboardWithTimeScope(GameCenterLeaderboardTimeScope timeScope) { }
}
