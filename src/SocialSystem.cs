/*
 * Connects the game to the platform game services through NPBinding.GameServices. On Awake it
 * checks support, signs the local user in and subscribes PostHighScore to Abyss.death. When the
 * player dies, a score equal to or above the stored record is reported to the leaderboard with the
 * global ID highscore. ShowLeaderBoards opens today's leaderboard if the user is signed in, and
 * otherwise shows the sign-in message through ModalWindow; _isAuthenticated is written by the
 * sign-in callbacks and read there.
 */
using UnityEngine;
using VoxelBusters.NativePlugins;

public class SocialSystem : MonoBehaviour
{

    private string ConnectErrorMessage;
    private string _highScoreLeaderboard = "highscore";
    private bool _isServiceSupported;
    private bool _isAuthenticated;
    private static GameServices.GameServiceViewClosed _leaderboardViewClosed;

    void Awake()
    {
        // Checked once; when services are unsupported, posting and showing leaderboards do
        // nothing.
        _isServiceSupported = NPBinding.GameServices.IsAvailable();
        Abyss.death += PostHighScore;
        if (_isServiceSupported)
        {
            // Sign-in completes through a callback, so _isAuthenticated stays false until that
            // callback reports success.
            NPBinding.GameServices.LocalUser.Authenticate(_processAuthentication);
            Debug.Log("Game Services avaliable on this platform");
        }
        else
        {
            Debug.Log("Game Services not supported on this platform");
        }
        ConnectErrorMessage = "Please log in to Google Play Services";
    }
    private void _processAuthentication(bool success, string _error)
    {
        if (success)
        {
            _isAuthenticated = true;
            Debug.Log("Local User Details : " + NPBinding.GameServices.LocalUser.ToString());
        }
        else
        {
            _isAuthenticated = false;
            Debug.Log("Sign-In Failed with error " + _error);
        }
    }
    /// <summary>
    /// On success this callback opens the leaderboard straight away; on failure it shows the
    /// sign-in message.
    /// </summary>
    private void _processAuthenticationLeader(bool success, string _error)
    {
        if (success)
        {
            _isAuthenticated = true;
            ShowLeaderBoards();
        }
        else
        {
            _isAuthenticated = false;
            Debug.Log("process leaderboard authentication error");
            ModalWindow.Instance.Message(ConnectErrorMessage);
        }
    }
    void PostHighScore()
    {
        if (_isServiceSupported)
        {
            int record = GameManager.Instance.ScoreManager.Record;
            int score = GameManager.Instance.ScoreManager.Score;
            // Uses >= so a score tying the record still posts: with a record of 40, a score of 40
            // posts and 39 does not.
            if (score >= record)
            {
                LeaderboardPost(score);
            }
        }
    }
    public void LeaderboardPost(long score)
    {
        // The report callback only logs the outcome.
        NPBinding.GameServices.ReportScoreWithGlobalID(_highScoreLeaderboard, score, (bool _success, string _error) =>
        {
            if (_success)
            {
                Debug.Log(string.Format("Request to report score to leaderboard with GID= {0} finished successfully.", score));
                Debug.Log(string.Format("New score= {0}.", score));
            }
            else
            {
                Debug.Log(string.Format("Request to report score to leaderboard with GID= {0} failed.", _highScoreLeaderboard));
                Debug.Log(string.Format("Error= {0}.", _error));
            }
        });
    }
    public void ShowLeaderBoards()
    {
        if (_isServiceSupported)
        {
            if(_isAuthenticated)
            {
                // TODAY limits the shown scores to the current day's scope.
                NPBinding.GameServices.ShowLeaderboardUIWithGlobalID(_highScoreLeaderboard, eLeaderboardTimeScope.TODAY, (string _error) =>
                {
                    Debug.Log("Leaderboard view dismissed.");
                    Debug.Log(string.Format("Error= {0}.", _error));
                });
            }
            else
            {
                Debug.Log("user not authenticated");
                ModalWindow.Instance.Message(ConnectErrorMessage);

            }
           
        }
    }
}
