/*
 * Static fields holding game-wide state that many classes share: play flags, level, score, lives,
 * speed cap, stored high-score data and the signed-in player's identity. The defaults give level
 * 1, score 0 and five lives.
 */
using Microsoft.Xna.Framework.Audio;

using TalbeRix.Storage;
using DalriNo;

namespace SoltaDex.Globals
{
    public class Globals
    {
        public static bool KonamiCode = false;
        public static Cue PowerUp;
        public static bool GamePaused = false;
        public static int CurrentLevel = 1; //Current Level
        public static int CurrentScore = 0; //The player's current score
        public static bool FirstElroy = false;
        public static bool SecondElroy = false;
        public static int LivesRemaining = 5;
        public static float MaxSpeed = 18f;
        public static bool ConstantlyMoving = true;
        public static bool SharkMode = true;
        public static bool DebugMode = false;

        //High Score Junk
        public static StoredStats Stats;
        public static TopScoreListContainer GlobalScoresContainer;
        public static OnlineDataSyncManager OnlineManager;
    }

    /// <summary>
    /// The tag stays empty and the id stays zero until something assigns a signed-in player.
    /// </summary>
    public class SignInGlobals
    {
        public static string GamerTag = "";
        public static int PlayerId = 0;
    }
}
