using GooglePlayGames;
using UnityEngine;

/// <summary>
/// Signs the player in to Play Games and posts scores to the leaderboard.
/// </summary>
public class GPGDemo : MonoBehaviour
{
    public string LeaderboardID = "leaderboard_best_score";

    public void LogIn()
    {
        PlayGamesPlatform.Activate();
        Social.localUser.Authenticate((bool success) =>
        {
            Debug.Log("Play Games sign-in: " + (success ? "signed in" : "failed"));
        });
    }

    public void OnAddScoreToLeaderBoard(int score)
    {
        if (Social.localUser.authenticated)
        {
            Social.ReportScore(score, LeaderboardID, (bool success) =>
            {
                Debug.Log("Score " + score + (success ? " posted to " : " not posted to ") + LeaderboardID);
            });
        }
    }
}
