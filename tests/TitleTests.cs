/*
 * Drives the title screen with simulated pad presses and timed ticks. It covers signing in and
 * starting on the second pad, and the nine-press button code with its effect in trial and paid
 * mode. It also covers saving and loading stats through storage. GameHost runs each test and
 * controls paid mode, the storage root and restarts. Level builds the scene and counts clones by
 * size. Order matters: the code is entered before StartOnPad, and saves come after Level.Build.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using RenveBex.Torque.Core;
using RenveBex.Torque.Platform;
using RenveBex.Torque.Sim;
using RenveBex.Torque.T2D;
using RenveBex.Torque.XNA;
using TalbeRix.Storage;
using Xunit;

namespace SoltaDex.Tests
{
    public class TitleTests
    {
        /// <summary>
        /// Save location is the storage root, then the StoredStats folder name, then the XML file
        /// name.
        /// </summary>
        static string SaveFile { get { return Path.Combine(GameHost.StorageRoot, StoredStats.StorageName, "SelvaRaSave.xml"); } }

        static int Instructions()
        {
            // The instructions overlay is counted as clones of its size: 1 on the title screen and
            // 0 once play begins.
            return Level.Clones(Level.InstructionsSize);
        }

        [Fact]
        public void StartOnPadTwoAfterSignInStartsThatPadsGame()
        {
            GameHost.Run(game =>
            {
                Level level = Level.Build();
                level.RemoveGhosts();
                Assert.True(ProcessList.Instance.IsPaused);
                Assert.Equal(1, Instructions());

                // Pad index 1 is PlayerIndex.Two. The first Start only signs that gamer in and the
                // game stays paused. The second Start below begins play.
                Level.PressPad(1, Buttons.Start);
                Assert.Contains(Gamer.SignedInGamers, g => g.PlayerIndex == PlayerIndex.Two);
                Assert.True(ProcessList.Instance.IsPaused);

                Level.PressPad(1, Buttons.Start);
                Assert.Equal("Player2", Globals.SignInGlobals.GamerTag);
                Assert.Equal(1, Globals.SignInGlobals.PlayerId);
                // Only the pad that started the game is handed to GuideGameManager.
                Assert.Same(Level.Pad(1), GuideGameManager.Instance.GamePads.Single());
                Assert.False(ProcessList.Instance.IsPaused);
                Assert.False(level.Title.Visible);
                // One 1/60 s tick is needed before the instructions clone is gone.
                GameHost.Tick(1f / 60f);
                Assert.Equal(0, Instructions());

                // After 2.1 s the ready text and its background each have one clone. Then 0.3 s of
                // stick left must give a negative X velocity.
                GameHost.Tick(2.1f);
                Assert.Equal(1, Level.Clones(Level.ReadyTextSize));
                Assert.Equal(1, Level.Clones(Level.ReadyBackgroundSize));
                Level.StickPad(1, new Vector2(-1, 0));
                GameHost.Tick(0.3f);
                Assert.True(level.Player.Physics.Velocity.X < 0);
            });
        }

        /// <summary>
        /// Presses the buttons on pad 0 one after another, in the given order.
        /// </summary>
        static void Code(params Buttons[] presses)
        {
            foreach (Buttons b in presses)
                Level.PressPad(0, b);
        }

        /// <summary>
        /// Nine presses: up, up, down, down, left, right, left, right, B.
        /// </summary>
        static readonly Buttons[] Konami = { Buttons.DPadUp, Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight, Buttons.DPadLeft, Buttons.DPadRight, Buttons.B };

        [Fact]
        public void CodeOnTheTitleScreenSetsTheFlagButBInTrialDoesNothing()
        {
            GameHost.Run(game =>
            {
                Level level = Level.Build();
                Code(Konami);
                Assert.True(Globals.Globals.KonamiCode);

                level.StartOnPad(0);
                GameHost.Tick(0.3f);
                // In trial mode B leaves CurrentLevel at 1 even with the code flag set.
                Level.PressPad(0, Buttons.B);
                Assert.Equal(1, Globals.Globals.CurrentLevel);
            });
        }

        [Fact]
        public void AfterTheCodeBBeatsTheLevelWhenPaid()
        {
            GameHost.Run(game =>
            {
                GameHost.SetPaid();
                Level level = Level.Build();
                Code(Konami);
                level.StartOnPad(0);
                Level.PressPad(0, Buttons.B);
                // Paid mode plus the code lets B move CurrentLevel from 1 to 2.
                Assert.Equal(2, Globals.Globals.CurrentLevel);
            });
        }

        [Fact]
        public void AWrongPressClearsTheCode()
        {
            GameHost.Run(game =>
            {
                Level.Build();
                // Left comes where the second Down is expected. Konami.Skip(3) then sends Down,
                // Left, Right, Left, Right, B, which would complete the code only if the earlier
                // progress had been kept.
                Code(Buttons.DPadUp, Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft);
                Code(Konami.Skip(3).ToArray());
                Assert.False(Globals.Globals.KonamiCode);
                Code(Konami);
                Assert.True(Globals.Globals.KonamiCode);
            });
        }

        [Fact]
        public void ScoreSavedWhilePaidIsLoadedByTheNextStart()
        {
            GameHost.Run(game =>
            {
                GameHost.SetPaid();
                Level.Build();
                Globals.Globals.Stats.addScore(new HighScore(400, "Player1"));
                Globals.Globals.Stats.addScore(new HighScore(900, "Player2"));
                Globals.Globals.Stats.MusicVolume = 0.3f;
                StoredStats.save();
                Assert.True(File.Exists(SaveFile));

                // The restart keeps the files on disk, but stats stay empty until Level.Build
                // loads them.
                GameHost.StartGame(keepStorage: true);
                Assert.Empty(Globals.Globals.Stats.HighScores);
                Level.Build();
                // Scores were added as 400 then 900 but load back highest first.
                Assert.Equal(new[] { 900, 400 }, Globals.Globals.Stats.HighScores.Select(h => h.Score));
                Assert.Equal("Player2", Globals.Globals.Stats.HighScores[0].Gametag);
                AudioCategory music = TorqueEngineComponent.Instance.SFXDevice.GetCategory("Music");
                // The saved music volume is checked as the first entry of the Music category's
                // volume array.
                Assert.Equal(0.3f, GameHost.Field<float[]>(music, "_volume")[0]);
            });
        }

        [Fact]
        public void TrialWritesNothingAndAMissingFileGivesFreshStats()
        {
            GameHost.Run(game =>
            {
                // With Stats cleared and no save file present, Build must create a fresh, empty
                // stats object.
                Globals.Globals.Stats = null;
                Level.Build();
                Assert.NotNull(Globals.Globals.Stats);
                Assert.Empty(Globals.Globals.Stats.HighScores);

                Globals.Globals.Stats.addScore(new HighScore(400, "Player1"));
                StoredStats.save();
                // The save attempt in trial mode must leave no file behind.
                Assert.False(File.Exists(SaveFile));
            });
        }

        [Fact]
        public void UnavailableStorageIsAskedForOnlyFourTimes()
        {
            GameHost.Run(game =>
            {
                GameHost.SetPaid();
                // Creates a plain file beside the storage root, and the environment variable then
                // points storage at that file, so saves cannot use it.
                string blocked = Path.Combine(GameHost.StorageRoot + "-file");
                File.WriteAllText(blocked, "");
                // Three failed saves still allow a later save once storage points back at the real
                // root. After four failed saves the game stops asking, so no file appears.
                foreach (int tries in new[] { 3, 4 })
                {
                    // The try counter, storage state and old save file are reset each round so the
                    // two rounds do not affect each other.
                    StoredStats.saveTrys = 0;
                    GameHost.ResetStorage();
                    if (File.Exists(SaveFile)) File.Delete(SaveFile);
                    Environment.SetEnvironmentVariable("SOLTADEX_STORAGE", blocked);
                    for (int i = 0; i < tries; i++)
                        StoredStats.save();
                    Assert.False(RenveBex.Torque.Storage.StorageManager.Instance.StorageIsValid);

                    Environment.SetEnvironmentVariable("SOLTADEX_STORAGE", GameHost.StorageRoot);
                    StoredStats.save();
                    StoredStats.save();
                    Assert.Equal(tries == 3, File.Exists(SaveFile));
                }
            });
        }
    }
}
