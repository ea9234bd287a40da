/*
 * Plays background music on a background thread that checks shared state four times a second,
 * while calls from the game thread set flags or start theme and wisp cues directly. The singleton
 * creates a MusicPlayer and starts its loop when it is constructed. The loop, playTheme and
 * playWisp all lock the same MusicPlayer object, so cue changes never interleave. A theme or wisp
 * plays until it stops and is then dropped, after which the loop starts the choice named by
 * musicChoice. The thread ends once the game's gameOver flag is set.
 */
using System.Threading;
using RenveBex.Torque.GameUtil;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Lordato.Music
{
    public class MusicManager
    {
        public const string MainMusic = "WhoLikesToParty";
        public const string Elroy1 = "Ropocalypse2";
        public const string Elroy2 = "StringedDisco";
        static MusicManager _instance;
        MusicPlayer _musicPlayer;
        Thread _musicThread;

        public MusicManager()
        {
            _musicPlayer = new MusicPlayer();
            _musicThread = new Thread(_musicPlayer.PlayMusic);
            _musicThread.IsBackground = true;
            _musicThread.Start();
        }

        /// <summary>
        /// Created lazily on first access; that first access also starts the music thread.
        /// </summary>
        public static MusicManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MusicManager();
                }
                return _instance;
            }
        }

        public void PlayMusic(bool shouldBePlaying)
        {
            _musicPlayer.ShouldBePlayingMusic = shouldBePlaying;
        }
        public bool PlayingDialog
        {
            set
            {
                if (value)
                {
                    _musicPlayer.playingDialog = value;
                }
                else
                {
                    _musicPlayer.playingDialog = false;
                }
            }
        }
        public string MusicChoice
        {
            set
            {
                _musicPlayer.musicChoice = value;
            }
        }
        /// <summary>
        /// Builds the cue name as character + "Theme" + number; for example, ("X", 2) becomes
        /// "XTheme2".
        /// </summary>
        public void playTheme(string character, int number)
        {
            _musicPlayer.playTheme(character + "Theme" + number);
        }
        public void playWisp(string wisp)
        {
            _musicPlayer.playWisp(wisp);
        }

        class MusicPlayer
        {
            #region ThreadEntry

            public bool playingDialog = false;
            public Cue CurrentPlaying;
            public Cue CurrentTheme;
            public string musicChoice = "MainMusic";
            public bool ShouldBePlayingMusic;

            /// <summary>
            /// Each pass handles one case and then waits up to 250 ms. Monitor.Wait releases the
            /// lock during the wait, so playTheme and playWisp can get in.
            /// </summary>
            public void PlayMusic()
            {
                // The game thread starts themes and wisps under the same lock; waiting releases it.
                while (true) lock (this)
                {
                    if (SoltaDex.Game1.Instance.gameOver)
                    {
                        return;
                    }
                    // When music is switched off, only a cue that is not a theme is stopped; a
                    // theme or wisp that is playing is left to finish.
                    if (!ShouldBePlayingMusic)
                    {
                        if (CurrentPlaying != null && CurrentPlaying != CurrentTheme)
                        {
                            CurrentPlaying.Stop(AudioStopOptions.AsAuthored);
                            CurrentPlaying = null;
                            CurrentTheme = null;
                        }
                        Monitor.Wait(this, 250);
                        continue;
                    }
                    // Handles a missing or finished cue. If it was the theme, both references are
                    // cleared so the next pass starts musicChoice; otherwise musicChoice is
                    // started now.
                    if (CurrentPlaying == null || CurrentPlaying.IsStopped || CurrentPlaying.IsDisposed || !CurrentPlaying.IsPlaying )
                    {
                        if (CurrentPlaying != null && CurrentPlaying == CurrentTheme)
                        {
                            CurrentTheme = null;
                            CurrentPlaying = null;
                        }
                        else
                        {
                            CurrentPlaying = SoundManager.Instance.PlaySound("music", musicChoice);
                        }
                        Monitor.Wait(this, 250);
                        continue;
                    }
                    // A change to musicChoice takes effect within one pass: the current track is
                    // stopped and the new one started. A theme or wisp is never interrupted this
                    // way.
                    if(CurrentPlaying != CurrentTheme && musicChoice != CurrentPlaying.Name)
                    {
                        CurrentPlaying.Stop(AudioStopOptions.AsAuthored);
                        CurrentPlaying = SoundManager.Instance.PlaySound("music", musicChoice);
                    }
                    Monitor.Wait(this, 250);
                }
            }
            /// <summary>
            /// Stops whatever is playing and records the wisp cue as the theme, so the loop neither
            /// replaces it nor restarts the music until it ends.
            /// </summary>
            public void playWisp(string wisp)
            {
                lock (this)
                {
                    if (CurrentPlaying != null)
                        CurrentPlaying.Stop(AudioStopOptions.AsAuthored);
                    CurrentPlaying = SoundManager.Instance.PlaySound("wisp", wisp);

                    CurrentTheme = CurrentPlaying;
                }
            }
            public void playTheme(string theme)
            {
                lock (this)
                {
                    if (CurrentPlaying != null)
                        CurrentPlaying.Stop(AudioStopOptions.AsAuthored);
                    CurrentPlaying = SoundManager.Instance.PlaySound("themes", theme);

                    CurrentTheme = CurrentPlaying;
                }

            }
            #endregion
        }
    }
}
