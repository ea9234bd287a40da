/*
 * Drives the pause menu and its submenus, high-score pages, game-speed and volume settings, exit,
 * and the music thread. Play sets up a level with menus built. Menus.Press feeds button presses
 * and MenuController.Instance.Controllable shows which menu has input.
 * ProcessList.Instance.IsPaused tells whether gameplay is paused. CategoryVolume and Playing read
 * private fields of the audio objects through GameHost.Field. Music runs on its own thread, so the
 * music tests poll with WaitFor instead of ticking.
 */
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using GayPakMan.gui;
using Lordato.Music;
using RenveBex.Torque.GameUtil;
using RenveBex.Torque.Sim;
using RenveBex.Torque.XNA;
using TalbeRix.Storage;
using Xunit;

namespace SoltaDex.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Unlike the maze tests' Play, this one always removes the ghosts and also builds the
        /// menus before starting on pad 0.
        /// </summary>
        static Level Play()
        {
            Level level = Level.Build();
            level.RemoveGhosts();
            Menus.Build();
            level.StartOnPad(0);
            GameHost.Tick(0.25f);
            return level;
        }

        static float CategoryVolume(string name)
        {
            AudioCategory category = TorqueEngineComponent.Instance.SFXDevice.GetCategory(name);
            // Returns the first entry of the category's private _volume array, which holds the
            // volume the menu last set.
            return GameHost.Field<float[]>(category, "_volume")[0];
        }

        [Fact]
        public void StartOpensTheMenuSoundMenuChangesMusicVolumeAndResumeUnpauses()
        {
            GameHost.Run(game =>
            {
                Level level = Play();
                Level.HoldKeys(Keys.Left);
                GameHost.Tick(0.1f);
                Level.HoldKeys();
                Assert.NotEqual(Vector2.Zero, level.Player.Physics.Velocity);

                Menus.Press(Buttons.Start);
                // Start pauses the process list. The player's velocity drops to zero while paused.
                Assert.True(ProcessList.Instance.IsPaused);
                Assert.Equal(Vector2.Zero, level.Player.Physics.Velocity);
                // The main menu has 6 items: Resume, High Scores, Sound, Game Speed, Credits and
                // Exit, in cursor order. Resume is highlighted first.
                Assert.Equal(6, Menus.Labels().Count);
                Assert.True(Menus.Highlighted(Menus.Label("Resume")));

                // Stored volumes run from 0 to 1 and show as 0 to 10, so 0.5 reads "Music: 5".
                Globals.Globals.Stats.MusicVolume = 0.5f;
                // Two Downs from Resume reach Sound, the third item.
                Menus.Press(Buttons.DPadDown, Buttons.DPadDown, Buttons.A);
                Assert.Same(SoundMenu.Instance, MenuController.Instance.Controllable);
                Assert.Equal(new[] { "Effects: 10", "Music: 5" }, Menus.Labels().Select(l => l.Text).OrderBy(t => t));
                Menus.Press(Buttons.DPadDown, Buttons.DPadRight);
                Assert.NotNull(Menus.Label("Music: 6"));
                // One step right raises music from 5 to 6, and the category volume becomes about
                // 0.6, compared to 3 decimals.
                Assert.Equal(0.5999f, CategoryVolume("Music"), 3);

                Menus.Press(Buttons.B);
                Assert.Same(MainMenu.Instance, MenuController.Instance.Controllable);
                // B returns to the main menu with the cursor back on Resume.
                Assert.True(Menus.Highlighted(Menus.Label("Resume")));
                Menus.Press(Buttons.A);
                Assert.False(ProcessList.Instance.IsPaused);
                // Choosing Resume unpauses, removes every menu label and lets input move the
                // player again.
                Assert.Empty(Menus.Labels());
                Level.HoldKeys(Keys.Right);
                GameHost.Tick(0.1f);
                Assert.True(level.Player.Physics.Velocity.X > 0);
            });
        }

        [Fact]
        public void HighScorePagesTurnAndWrap()
        {
            GameHost.Run(game =>
            {
                Play();
                // Twelve scores are added, from 100 for gamer1 up to 1200 for gamer12.
                for (int i = 1; i <= 12; i++)
                    Globals.Globals.Stats.addScore(new HighScore(100 * i, "gamer" + i));
                Menus.Press(Buttons.Start, Buttons.DPadDown, Buttons.A);
                Assert.Same(HighScoreMenu.Instance, MenuController.Instance.Controllable);
                Assert.NotNull(Menus.Label("High Scores, Page 1"));
                Assert.NotNull(Menus.Label("1200"));
                Assert.NotNull(Menus.Label("gamer12"));
                // Page 1 lists the best score first and reaches rank 10. Page 2 holds ranks 11 and
                // 12, ending with 100.
                Assert.NotNull(Menus.Label("10"));

                Menus.Press(Buttons.RightShoulder);
                Assert.NotNull(Menus.Label("High Scores, Page 2"));
                Assert.NotNull(Menus.Label("100"));
                Assert.NotNull(Menus.Label("12"));
                // DPadRight on the last page wraps to page 1, and DPadLeft on page 1 wraps back to
                // the last page.
                Menus.Press(Buttons.DPadRight);
                Assert.NotNull(Menus.Label("High Scores, Page 1"));
                Menus.Press(Buttons.DPadLeft);
                Assert.NotNull(Menus.Label("High Scores, Page 2"));

                Menus.Press(Buttons.Back);
                Assert.Same(MainMenu.Instance, MenuController.Instance.Controllable);
                Assert.Equal(6, Menus.Labels().Count);
            });
        }

        [Fact]
        public void GameSpeedStaysBetweenFiveAndThirtySixAndLeftTogglesSharkMode()
        {
            GameHost.Run(game =>
            {
                Play();
                // Three Downs from Resume reach Game Speed, the fourth item.
                Menus.Press(Buttons.Start, Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadDown, Buttons.A);
                Assert.Same(GameSpeedMenu.Instance, MenuController.Instance.Controllable);
                // Left on the first row switches the mode. Both SharkMode and ConstantlyMoving end
                // up false and the row shows its mode name.
                Menus.Press(Buttons.DPadLeft);
                Assert.False(Globals.Globals.SharkMode);
                Assert.False(Globals.Globals.ConstantlyMoving);
                Assert.NotNull(Menus.Label("Humming Bird"));

                Menus.Press(Buttons.DPadUp);
                // Twenty steps right stop at 36, and thirty-five steps left stop at 5, so MaxSpeed
                // is clamped to 5 through 36.
                for (int i = 0; i < 20; i++)
                    Menus.Press(Buttons.DPadRight);
                Assert.Equal(36f, Globals.Globals.MaxSpeed);
                Assert.NotNull(Menus.Label("Game Speed: 36"));
                for (int i = 0; i < 35; i++)
                    Menus.Press(Buttons.DPadLeft);
                Assert.Equal(5f, Globals.Globals.MaxSpeed);
                Assert.NotNull(Menus.Label("Game Speed: 5"));

                Menus.Press(Buttons.B);
                Assert.Same(MainMenu.Instance, MenuController.Instance.Controllable);
            });
        }

        [Fact]
        public void CreditsShowAndBComesBack()
        {
            GameHost.Run(game =>
            {
                Play();
                // Up from Resume wraps to Exit, so two Ups land on Credits, the fifth item.
                Menus.Press(Buttons.Start, Buttons.DPadUp, Buttons.DPadUp, Buttons.A);
                Assert.Same(CreditsMenu.Instance, MenuController.Instance.Controllable);
                Assert.NotNull(Menus.Label("Programming"));
                Menus.Press(Buttons.B);
                Assert.Same(MainMenu.Instance, MenuController.Instance.Controllable);
                // Leaving the credits removes their labels.
                Assert.Null(Menus.Labels().FirstOrDefault(l => l.Text == "Programming"));
            });
        }

        [Fact]
        public void CursorWrapsMovesWaitForTheBufferAndAReleaseNeedsItsPress()
        {
            GameHost.Run(game =>
            {
                Play();
                Menus.Press(Buttons.Start, Buttons.DPadUp);
                Assert.True(Menus.Highlighted(Menus.Label("Exit")));
                // Exactly one label is highlighted at a time.
                Assert.Single(Menus.Labels(), Menus.Highlighted);
                Menus.Press(Buttons.DPadDown);
                Assert.True(Menus.Highlighted(Menus.Label("Resume")));

                // Two presses in the same frame move the cursor only one step: after 0.3 s it is
                // on High Scores, not Sound.
                Level.PressPad(0, Buttons.DPadDown);
                Level.PressPad(0, Buttons.DPadDown);
                GameHost.Tick(0.3f);
                Assert.True(Menus.Highlighted(Menus.Label("High Scores")));

                // A is already held when Down is pressed and stays held until release. The cursor
                // moves to Sound, but releasing A does not open it: the main menu keeps input and
                // the game stays paused.
                Level.HoldPad(0, Buttons.A);
                Level.HoldPad(0, Buttons.A, Buttons.DPadDown);
                Level.HoldPad(0, Buttons.A);
                GameHost.Tick(0.3f);
                Level.HoldPad(0);
                GameHost.Tick(0.3f);
                Assert.True(Menus.Highlighted(Menus.Label("Sound")));
                Assert.Same(MainMenu.Instance, MenuController.Instance.Controllable);
                Assert.True(ProcessList.Instance.IsPaused);

                // B on the main menu closes it and unpauses, like Resume.
                Menus.Press(Buttons.B);
                Assert.False(ProcessList.Instance.IsPaused);
                Assert.Empty(Menus.Labels());
            });
        }

        [Fact]
        public void SoundVolumesStayBetweenZeroAndTen()
        {
            GameHost.Run(game =>
            {
                Play();
                // Effects are muted for now before opening the Sound menu. The checks below read
                // the stored value, the Effects category and the Default category.
                TalbeRix.Utils.SoundUtils.tempMuteSoundEffects();
                Menus.Press(Buttons.Start, Buttons.DPadDown, Buttons.DPadDown, Buttons.A);
                // Right at 10 stays at 10 and 1.0. Twelve steps left stop at 0, so effects volume
                // is clamped to 0 through 10.
                Menus.Press(Buttons.DPadRight);
                Assert.Equal(1f, Globals.Globals.Stats.EffectsVolume);
                Assert.Equal(1f, CategoryVolume("Effects"));
                Assert.NotNull(Menus.Label("Effects: 10"));
                for (int i = 0; i < 12; i++)
                    Menus.Press(Buttons.DPadLeft);
                Assert.Equal(0f, Globals.Globals.Stats.EffectsVolume);
                Assert.Equal(0f, CategoryVolume("Default"));
                Assert.NotNull(Menus.Label("Effects: 0"));
            });
        }

        [Fact]
        public void ExitClosesTheGameAndStopsTheMusicThread()
        {
            GameHost.Run(game =>
            {
                Play();
                bool exiting = false;
                game.Exiting += (s, e) => exiting = true;
                // Up from Resume reaches Exit. A there sets gameOver, and the next game.Tick
                // raises Exiting.
                Menus.Press(Buttons.Start, Buttons.DPadUp, Buttons.A);
                Assert.True(game.gameOver);
                game.Tick();
                Assert.True(exiting);
                Thread musicThread = GameHost.Field<Thread>(MusicManager.Instance, "_musicThread");
                // The music thread must end within 2000 ms of exiting.
                Assert.True(musicThread.Join(2000));
            });
        }

        static Cue Playing()
        {
            // Reads the music player's private CurrentPlaying cue. It is null when no music is
            // playing.
            return GameHost.Field<Cue>(GameHost.Field<object>(MusicManager.Instance, "_musicPlayer"), "CurrentPlaying");
        }

        /// <summary>
        /// Polls every 50 ms, up to tries times (5 s with the default 100), then asserts one last
        /// time. A condition that never comes true fails the test instead of hanging.
        /// </summary>
        static void WaitFor(System.Func<bool> done, int tries = 100)
        {
            for (int i = 0; i < tries && !done(); i++)
                Thread.Sleep(50);
            Assert.True(done());
        }

        [Fact]
        public void MusicCueFollowsTheChoiceRestartsAndStops()
        {
            GameHost.Run(game =>
            {
                WaitFor(() => Playing() != null && Playing().IsPlaying);
                Cue first = Playing();
                // A different cue object with the same name plays after the first, so the track
                // restarts rather than stopping.
                WaitFor(() => Playing() != first && Playing().IsPlaying);
                Assert.Equal("WhoLikesToParty", Playing().Name);

                // A new choice plays within 1 s, before the 2 s cue could end by itself.
                MusicManager.Instance.MusicChoice = "StringedDisco";
                WaitFor(() => Playing().Name == "StringedDisco" && Playing().IsPlaying, 20);

                MusicManager.Instance.PlayMusic(false);
                // PlayMusic(false) stops the music and clears the current cue.
                WaitFor(() => Playing() == null);
            });
        }

        [Fact]
        public void AWispPlaysToItsEndThenTheMusicComesBack()
        {
            GameHost.Run(game =>
            {
                WaitFor(() => Playing() != null && Playing().IsPlaying);
                // The wisp's cue is registered from the music wave and sound banks under the group
                // name "wisp".
                SoundManager.Instance.RegisterSoundGroup("wisp", @"ytesContent\sound\music.xwb", @"ytesContent\sound\music.xsb");
                MusicManager.Instance.playWisp("StringedDisco");
                Cue wisp = Playing();
                Thread.Sleep(1000);
                // After 1 s the wisp is still the current cue, so the music does not cut it off.
                Assert.Same(wisp, Playing());
                // After the wisp ends, a new cue of the regular music takes over.
                WaitFor(() => Playing() != null && Playing() != wisp && Playing().Name == "WhoLikesToParty" && Playing().IsPlaying);
            });
        }
    }
}
