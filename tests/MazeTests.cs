/*
 * Tests the maze logic: the map scan, pellet and power-pellet eating, scoring, walls and turns,
 * the tunnel, shark mode, player speed and what happens when a level is beaten. Play builds a
 * level, drops the ghosts unless asked to keep them, starts player one on the pad and runs 0.25 s
 * so the player is ready for input. Most tests then steer with held keys or the pad, advance time
 * with GameHost.Tick and check the player's tile, position, velocity and the globals. Some tests
 * skip movement and call FoodOrganizer.checkFood or checkSpecial directly for each pellet from
 * Level.Pellets or Level.Specials. MusicChoice reads the music player's private choice so tests
 * can follow music changes.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using RenveBex.Torque.Sim;
using SoltaDex.ghosts;
using SoltaDex.map;
using Xunit;

namespace SoltaDex.Tests
{
    public class MazeTests
    {
        /// <summary>
        /// Number of normal pellets in a freshly built maze. The first test checks that FoodCount
        /// matches it right after building.
        /// </summary>
        const int Pellets = 254;

        static Level Play(bool ghosts = false)
        {
            Level level = Level.Build();
            if (!ghosts)
                level.RemoveGhosts();
            level.StartOnPad(0);
            GameHost.Tick(0.25f);
            return level;
        }

        [Fact]
        public void MapScanFindsPelletsPowerPelletsAndLegalSquares()
        {
            GameHost.Run(game =>
            {
                Level.Build();
                Assert.Equal(Pellets, FoodOrganizer.Instance.FoodCount());
                var specials = RenveBex.Torque.Core.TorqueObjectDatabase.Instance.FindObjects<RenveBex.Torque.T2D.T2DStaticSprite>().Where(s => !s.IsTemplate).Select(s => s.Position);
                // Both lists are sorted by X then Y, so only the sets of positions must match, not
                // their order. Each special is converted to world space through Level.At before
                // comparing.
                Assert.Equal(Level.Specials.Select(p => Level.At(p.X, p.Y)).OrderBy(v => v.X).ThenBy(v => v.Y), specials.OrderBy(v => v.X).ThenBy(v => v.Y));
                Assert.True(entireMap.Instance.isLegalSquare(0, 14));
                Assert.True(entireMap.Instance.isLegalSquare(1, 26));
                Assert.False(entireMap.Instance.isLegalSquare(13, 25));
                Assert.False(entireMap.Instance.isLegalSquare(28, 14));
                // A negative row returns false instead of throwing.
                Assert.False(entireMap.Instance.isLegalSquare(5, -1));
                // (3.6, 4.4) maps to tile (3, 4), so 3.6 does not round up to column 4.
                Assert.Equal(new Point(3, 4), new Point(MapComponent.Instance.getClosestTile(new Vector2(3.6f, 4.4f)).GridPosition.X, MapComponent.Instance.getClosestTile(new Vector2(3.6f, 4.4f)).GridPosition.Y));
            });
        }

        [Fact]
        public void PlayerEatsRowOfPelletsUnderArrowKeys()
        {
            GameHost.Run(game =>
            {
                Level level = Play();
                Level.HoldKeys(Keys.Left);
                GameHost.Tick(0.5f);
                Level.HoldKeys();

                // The player starts at column 14 on row 26.
                Assert.InRange(level.PlayerTile.X, 5, 10);
                Assert.Equal(26, level.PlayerTile.Y);
                int eaten = Pellets - FoodOrganizer.Instance.FoodCount();
                // The pellets eaten equal 13 minus the player's column. For example, at column 8
                // that is 5 pellets, worth 50 points at 10 each.
                Assert.Equal(13 - level.PlayerTile.X, eaten);
                Assert.Equal(10 * eaten, Globals.Globals.CurrentScore);
                // An eaten pellet's tile has a null TileType. Column 15, to the right of the
                // start, is left untouched.
                Assert.Null(level.Food.GetTileByGridCoords(12, 26).TileType);
                Assert.NotNull(level.Food.GetTileByGridCoords(15, 26).TileType);
                // Facing left is a rotation of -180 degrees.
                Assert.Equal(-180f, level.Player.Rotation);
            });
        }

        [Fact]
        public void LastPelletBeatsLevelRefillsMapAndPlayerWaitsAtOrigin()
        {
            GameHost.Run(game =>
            {
                Level level = Play();
                // Every pellet except (12, 26) is eaten directly, and every special through
                // checkSpecial, so one pellet is left. That last pellet lies just left of the
                // start, so the short move below eats it through normal play.
                foreach (Point p in Level.Pellets().Where(p => p != new Point(12, 26)))
                    FoodOrganizer.Instance.checkFood(p.X, p.Y);
                foreach (Point p in Level.Specials)
                    FoodOrganizer.Instance.checkSpecial(p.X, p.Y);
                Assert.Equal(1, FoodOrganizer.Instance.FoodCount());
                // FirstElroy is set by hand so the test can check that beating the level clears
                // it.
                Globals.Globals.FirstElroy = true;

                Level.HoldKeys(Keys.Left);
                GameHost.Tick(0.2f);
                Level.HoldKeys();

                Assert.Equal(2, Globals.Globals.CurrentLevel);
                Assert.False(Globals.Globals.FirstElroy);
                Assert.Equal("WhoLikesToParty", MusicChoice());
                // The map refills to all 254 pellets, including the one just eaten at (12, 26).
                Assert.Equal(Pellets, FoodOrganizer.Instance.FoodCount());
                Assert.NotNull(level.Food.GetTileByGridCoords(12, 26).TileType);
                Assert.False(level.Player.Visible);
                // After the level is beaten the player is hidden at (14, 26.5), the same spot
                // where it waits when blocked at the start.
                Assert.Equal(new Vector2(14, 26.5f), level.Player.Position);

                GameHost.Tick(4.5f);
                Assert.False(level.Player.Visible);
                // The player reappears between 4.5 and 5.1 s after the level is beaten.
                GameHost.Tick(0.6f);
                Assert.True(level.Player.Visible);
            });
        }

        internal static string MusicChoice()
        {
            // Reads the private _musicPlayer of MusicManager, then its musicChoice field, both
            // through GameHost.Field. The menu tests use this helper too.
            return GameHost.Field<string>(GameHost.Field<object>(Lordato.Music.MusicManager.Instance, "_musicPlayer"), "musicChoice");
        }

        [Fact]
        public void WallsStopThePlayerAndItTurnsOnlyIntoLegalSquares()
        {
            GameHost.Run(game =>
            {
                Level level = Play();
                Level.HoldKeys(Keys.Up);
                GameHost.Tick(0.3f);
                // Up from the start runs into a wall. The player stays at (14, 26.5) with zero
                // velocity and its animation paused.
                Assert.Equal(new Vector2(14, 26.5f), level.Player.Position);
                Assert.Equal(Vector2.Zero, level.Player.Physics.Velocity);
                Assert.True(level.Player.AnimationPaused);

                // A is held for 0.1 s to move left, then W for 0.8 s. The player ends at column
                // 12, row 20, facing -90 degrees, so the turn is taken only where column 12 is
                // open upward.
                Level.HoldKeys(Keys.A);
                GameHost.Tick(0.1f);
                Level.HoldKeys(Keys.W);
                GameHost.Tick(0.8f);
                Level.HoldKeys();
                Assert.Equal(12, level.PlayerTile.X);
                Assert.Equal(20, level.PlayerTile.Y);
                Assert.Equal(-90f, level.Player.Rotation);
            });
        }

        [Fact]
        public void TunnelWarpsThePlayerToTheOtherSide()
        {
            GameHost.Run(game =>
            {
                Level level = Play();
                level.Player.Position = Level.At(2, 14);
                Level.HoldKeys(Keys.Left);
                GameHost.Tick(0.4f);
                // Starting at column 2 and moving left for 0.4 s, the player ends at column 20 or
                // more on the same row 14.
                Assert.True(level.PlayerTile.X >= 20, "player at column " + level.PlayerTile.X);
                Assert.Equal(14, level.PlayerTile.Y);
            });
        }

        [Fact]
        public void SharkModeKeepsMovingUntilAIsHeld()
        {
            GameHost.Run(game =>
            {
                Level level = Play();
                // A stick push of -0.2 is too small to move the player. -0.6 starts it moving.
                Level.StickPad(0, new Vector2(-0.2f, 0));
                GameHost.Tick(0.1f);
                Assert.Equal(Vector2.Zero, level.Player.Physics.Velocity);
                Level.StickPad(0, new Vector2(-0.6f, 0));
                GameHost.Tick(0.1f);
                Level.StickPad(0, Vector2.Zero);
                // After the stick returns to zero the player still moves left, so in this mode the
                // last direction holds.
                GameHost.Tick(0.2f);
                Assert.True(level.Player.Physics.Velocity.X < 0);

                // Holding A stops the player. Then DPadRight moves it right.
                Level.HoldPad(0, Buttons.A);
                GameHost.Tick(0.1f);
                Assert.Equal(Vector2.Zero, level.Player.Physics.Velocity);
                Level.HoldPad(0);
                Level.HoldPad(0, Buttons.DPadRight);
                GameHost.Tick(0.1f);
                Assert.True(level.Player.Physics.Velocity.X > 0);
            });
        }

        [Fact]
        public void PowerPelletScoresFiftyAndStartsFrightTime()
        {
            GameHost.Run(game =>
            {
                Level level = Play(ghosts: true);
                // From (3, 26) moving left for 0.2 s, the player eats two pellets and a power
                // pellet: 10 + 10 + 50 = 70.
                level.Player.Position = Level.At(3, 26);
                Level.HoldKeys(Keys.Left);
                GameHost.Tick(0.2f);
                Level.HoldKeys();
                Assert.Equal(10 + 10 + 50, Globals.Globals.CurrentScore);
                // Frightened time starts near 6 s. After about 0.2 s of ticks it is checked to lie
                // between 5.5 and 6.
                Assert.InRange(ghostComponent.FrightTime, 5.5f, 6f);
            });
        }

        [Fact]
        public void ElroyFlagsAndMusicFollowThePelletsLeft()
        {
            GameHost.Run(game =>
            {
                Level.Build();
                var pellets = Level.Pellets();
                // 254 - 20 = 234 pellets eaten leaves 20, with FirstElroy still false. Eating
                // index 234 leaves 19, which sets FirstElroy and changes the music.
                foreach (Point p in pellets.Take(Pellets - 20))
                    FoodOrganizer.Instance.checkFood(p.X, p.Y);
                Assert.False(Globals.Globals.FirstElroy);
                FoodOrganizer.Instance.checkFood(pellets[Pellets - 20].X, pellets[Pellets - 20].Y);
                Assert.True(Globals.Globals.FirstElroy);
                Assert.Equal("Ropocalypse2", MusicChoice());
                // Indices 235 to 243 are eaten, 9 pellets, leaving 10 with SecondElroy still
                // false. Eating index 244 leaves 9, which sets SecondElroy and changes the music
                // again.
                foreach (Point p in pellets.Skip(Pellets - 19).Take(9))
                    FoodOrganizer.Instance.checkFood(p.X, p.Y);
                Assert.Equal(10, FoodOrganizer.Instance.FoodCount());
                Assert.False(Globals.Globals.SecondElroy);
                FoodOrganizer.Instance.checkFood(pellets[Pellets - 10].X, pellets[Pellets - 10].Y);
                Assert.True(Globals.Globals.SecondElroy);
                Assert.Equal("StringedDisco", MusicChoice());
            });
        }

        [Fact]
        public void SpeedIsMaxSpeedTimesTheLevelFactor()
        {
            GameHost.Run(game =>
            {
                Level level = Play();
                Level.HoldKeys(Keys.Left);
                GameHost.Tick(0.2f);
                // Speed is MaxSpeed 18 times a factor. Moving left from the start on level 1 the
                // factor is 0.71, or 18 × 0.71 = 12.78. Setting FrightTime raises it to 0.79.
                Assert.Equal(18f * 0.71f, level.Player.Physics.Velocity.Length(), 3);
                ghostComponent.FrightTime = 10f;
                GameHost.Tick(1f / 60f);
                Assert.Equal(18f * 0.79f, level.Player.Physics.Velocity.Length(), 3);

                // At (20, 14) the factor is 0.95 while FrightTime is running and 0.8 once it is
                // cleared.
                level.Player.Position = Level.At(20, 14);
                GameHost.Tick(0.4f);
                Assert.Equal(18f * 0.95f, level.Player.Physics.Velocity.Length(), 3);
                ghostComponent.FrightTime = 0f;
                GameHost.Tick(1f / 60f);
                Assert.Equal(18f * 0.8f, level.Player.Physics.Velocity.Length(), 3);

                // On level 6 at (20, 26) the factor is 0.87. Each comparison uses 3 decimal
                // places.
                Globals.Globals.CurrentLevel = 6;
                level.Player.Position = Level.At(20, 26);
                GameHost.Tick(0.2f);
                Assert.Equal(18f * 0.87f, level.Player.Physics.Velocity.Length(), 3);
            });
        }

        [Fact]
        public void KeyboardMBeatsTheLevel()
        {
            GameHost.Run(game =>
            {
                Play();
                Level.PressKeys(Keys.M);
                // The M key takes effect within PressKeys itself: no tick is needed before the
                // level reads 2 and the pellets refill.
                Assert.Equal(2, Globals.Globals.CurrentLevel);
                Assert.Equal(Pellets, FoodOrganizer.Instance.FoodCount());
            });
        }
    }
}
