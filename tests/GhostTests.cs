/*
 * Runs the maze game's ghosts end to end: each test runs inside GameHost.Run, builds a fresh
 * level, starts it on pad 0 and advances time with GameHost.Tick. It steers the player by
 * teleporting it or holding keys, then checks ghost state names, positions, speeds, score, lives
 * and pellet counts. The helpers below fetch a ghost's ghostComponent by behavior, tick in 1/60 s
 * steps until a condition holds, and park the player where no ghost can reach it. Globals and
 * FoodOrganizer are read and set through static members and a singleton, so each assertion sees
 * the game's live shared state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using RenveBex.Torque.Core;
using RenveBex.Torque.T2D;
using SoltaDex.ghosts;
using SoltaDex.map;
using TalbeRix.GUI;
using Xunit;
using B = SoltaDex.ghosts.ghostComponent.GhostBehavior;

namespace SoltaDex.Tests
{
    public class GhostTests
    {
        /// <summary>
        /// level.Ghosts is keyed by GhostBehavior; the ghost's logic and state live in the
        /// ghostComponent found among that object's components.
        /// </summary>
        static ghostComponent Ghost(Level level, B behavior)
        {
            return level.Ghosts[behavior].Components.FindComponent<ghostComponent>();
        }

        /// <summary>
        /// Throws a NullReferenceException if the ghost has no current state yet.
        /// </summary>
        static string State(Level level, B behavior)
        {
            return Ghost(level, behavior).CurrentState.StateName;
        }

        static Level Play()
        {
            Level level = Level.Build();
            level.StartOnPad(0);
            return level;
        }

        /// <summary>
        /// done is checked before every 1/60 s step, so the loop stops at the first frame that
        /// meets it; a limit of 0.5 s allows about 30 steps. The final Assert turns a timeout into
        /// a failure that names the limit.
        /// </summary>
        static void TickUntil(Func<bool> done, float limit)
        {
            for (float t = 0; t < limit && !done(); t += 1f / 60f)
                GameHost.Tick(1f / 60f);
            Assert.True(done(), "condition not reached in " + limit + " s");
        }

        /// <summary>The player stands on a wall tile of the top row, where no ghost can reach it.</summary>
        static void OutOfReach(Level level)
        {
            // One 1/60 s tick follows the teleport before the caller goes on.
            level.Player.Position = Level.At(27, 3);
            GameHost.Tick(1f / 60f);
        }

        /// <summary>
        /// The pellet counts as eaten once FrightTime rises above 5 s; holding Up from (1, 9) must
        /// get there within half a second. HoldKeys() with no keys then releases everything.
        /// </summary>
        static void EatTopLeftPowerPellet(Level level)
        {
            level.Player.Position = Level.At(1, 9);
            Level.HoldKeys(Keys.Up);
            TickUntil(() => ghostComponent.FrightTime > 5f, 0.5f);
            Level.HoldKeys();
        }

        [Fact]
        public void GhostsLeaveThePenAndChaseThePlayer()
        {
            GameHost.Run(game =>
            {
                // After 1.5 s, Aggro and Tricky must be out of the pen and chasing while Shy and
                // Foolish still wait. Aggro must also be at least 3 world units nearer the player
                // than at the start.
                Level level = Play();
                float start = Vector2.Distance(level.Ghosts[B.Aggro].Position, level.Player.Position);
                GameHost.Tick(1.5f);
                Assert.False(Ghost(level, B.Aggro).inPen);
                Assert.False(Ghost(level, B.Tricky).inPen);
                Assert.Equal("RedAggroChaseState", State(level, B.Aggro));
                Assert.Equal("PinkyTrickyChaseState", State(level, B.Tricky));
                Assert.True(Ghost(level, B.Shy).inPen);
                Assert.True(Ghost(level, B.Foolish).inPen);
                Assert.True(Vector2.Distance(level.Ghosts[B.Aggro].Position, level.Player.Position) < start - 3);
            });
        }

        [Fact]
        public void GhostCatchingThePlayerCostsALife()
        {
            GameHost.Run(game =>
            {
                Level level = Play();
                // The player is left standing at the start, so a ghost must catch it within 8 s;
                // the wait ends at the first lost life, 5 going to 4.
                TickUntil(() => Globals.Globals.LivesRemaining < 5, 8f);

                Assert.Equal(4, Globals.Globals.LivesRemaining);
                // Life icons are hidden from the highest index down: icon 4 goes and icons 0 to 3
                // stay.
                Assert.False(level.Lives[4].Visible);
                Assert.True(level.Lives.Take(4).All(l => l.Visible));
                Assert.True(level.Pak.dead);
                Assert.False(level.Player.Visible);
                Assert.Equal(new Vector2(14, 26.5f), level.Player.Position);
                Assert.Equal("PlayerDied", State(level, B.Aggro));
                Assert.Equal(new Vector2(14, 14.5f), level.Ghosts[B.Aggro].Position);
                Assert.Equal(new Vector2(16, 17.5f), level.Ghosts[B.Foolish].Position);
                Assert.Single(TorqueObjectDatabase.Instance.FindObjects<T2DAnimatedSprite>(), s => s.Name == null && !s.IsTemplate);

                // The death pause must end within 5.1 s: the player is alive and visible again and
                // Aggro has left PlayerDied.
                GameHost.Tick(5.1f);
                Assert.False(level.Pak.dead);
                Assert.True(level.Player.Visible);
                Assert.NotEqual("PlayerDied", State(level, B.Aggro));
            });
        }

        [Fact]
        public void FrightenedGhostsEatenScoreThreeHundredThenSixHundred()
        {
            GameHost.Run(game =>
            {
                Level level = Play();
                GameHost.Tick(1f);
                EatTopLeftPowerPellet(level);
                Assert.Equal("BlueMode", State(level, B.Aggro));
                Assert.Equal("BlueMode", State(level, B.Tricky));

                foreach (var (ghost, points) in new[] { (B.Aggro, 300), (B.Tricky, 600) })
                {
                    // The test teleports onto the ghost and ticks once, then removes 10 points per
                    // pellet eaten in that tick from the score gain. For example, a gain of 310
                    // with one pellet gone leaves 300 for the first ghost; the second ghost must
                    // give 600.
                    int score = Globals.Globals.CurrentScore, food = FoodOrganizer.Instance.FoodCount();
                    level.Player.Position = level.Ghosts[ghost].Position;
                    GameHost.Tick(1f / 60f);
                    int pellets = 10 * (food - FoodOrganizer.Instance.FoodCount());
                    Assert.Equal(points, Globals.Globals.CurrentScore - score - pellets);
                    Assert.Equal("Eaten", State(level, ghost));
                    Assert.False(level.Ghosts[ghost].Visible);
                    Assert.Contains(TorqueObjectDatabase.Instance.FindObjects<T2DSceneObject>(),
                        o => o.Components.FindComponent<InSceneTextElement>()?.Text == points.ToString());
                    GameHost.Tick(0.9f);
                }

                // With the player unreachable, the eaten Aggro must be chasing or scattering, and
                // visible, within 10 s.
                OutOfReach(level);
                TickUntil(() => State(level, B.Aggro) == "RedAggroChaseState" || State(level, B.Aggro) == "RedAggroScatterState", 10f);
                Assert.True(level.Ghosts[B.Aggro].Visible);
            });
        }

        [Fact]
        public void ShyAndFoolishLeaveAtTheirPelletThresholds()
        {
            GameHost.Run(game =>
            {
                Level level = Play();
                OutOfReach(level);
                var pellets = Level.Pellets();
                // The maze starts with 254 pellets, so eating 44 leaves 210, and Shy must still be
                // penned. Eating the 45th (index 44) leaves 209, and Shy must leave within 1.5 s.
                foreach (Point p in pellets.Take(254 - 210))
                    FoodOrganizer.Instance.checkFood(p.X, p.Y);
                GameHost.Tick(1f);
                Assert.True(Ghost(level, B.Shy).inPen);

                FoodOrganizer.Instance.checkFood(pellets[254 - 210].X, pellets[254 - 210].Y);
                GameHost.Tick(1.5f);
                Assert.False(Ghost(level, B.Shy).inPen);
                Assert.True(Ghost(level, B.Foolish).inPen);

                // Pellets 45 to 104 leave 149, asserted before ticking; Foolish, still penned at
                // 209, must then leave.
                foreach (Point p in pellets.Skip(254 - 209).Take(60))
                    FoodOrganizer.Instance.checkFood(p.X, p.Y);
                Assert.Equal(149, FoodOrganizer.Instance.FoodCount());
                GameHost.Tick(1.5f);
                Assert.False(Ghost(level, B.Foolish).inPen);
            });
        }

        [Fact]
        public void ScatterAndChaseAlternateOnTheLevelTimings()
        {
            GameHost.Run(game =>
            {
                Level level = Play();
                OutOfReach(level);
                // Counting OutOfReach's tick, Aggro is still chasing at about 4.82 s and
                // scattering by about 5.12 s. It is still scattering at about 11.92 s and chasing
                // again by 12.22 s, so that scatter runs about 7 s.
                GameHost.Tick(4.8f);
                Assert.Equal("RedAggroChaseState", State(level, B.Aggro));
                GameHost.Tick(0.3f);
                Assert.Equal("RedAggroScatterState", State(level, B.Aggro));
                Assert.Equal("PinkyTrickyScatterState", State(level, B.Tricky));
                GameHost.Tick(6.8f);
                Assert.Equal("RedAggroScatterState", State(level, B.Aggro));
                GameHost.Tick(0.3f);
                Assert.Equal("RedAggroChaseState", State(level, B.Aggro));
                // Precision 0 rounds both values to whole numbers, so any nextScatter from 19.5 up
                // to 20.5 passes.
                Assert.Equal(20f, ghostComponent.nextScatter, 0);
            });
        }

        [Fact]
        public void AggroTargetsThePlayerAndTrickyAheadOfIt()
        {
            GameHost.Run(game =>
            {
                Level level = Play();
                level.Player.Position = Level.At(1, 20);
                // T2DVectorUtil turns -90 degrees into (-1, 0), so the player faces left. From (6,
                // 14), the player's tile (1, 20) is nearer (6, 15) (√50 ≈ 7.07) than (5, 14) (√52
                // ≈ 7.21), which is why Aggro turns down. A target far enough left of the player
                // makes (5, 14) nearer, as expected for Tricky.
                level.Player.Rotation = -90f;
                foreach (var (ghost, next) in new[] { (B.Aggro, new Point(6, 15)), (B.Tricky, new Point(5, 14)) })
                {
                    ghostComponent gc = Ghost(level, ghost);
                    TickUntil(() => gc.CurrentTile != null && gc.CurrentTile.GridPosition.X == 6 && gc.CurrentTile.GridPosition.Y == 14, 3f);
                    Assert.Equal(next, new Point(gc.TargetTile.GridPosition.X, gc.TargetTile.GridPosition.Y));
                }
            });
        }

        /// <summary>The legal turn at (6, 14), coming from the right, nearest to the target.</summary>
        static Point Nearest(Vector2 target)
        {
            // Uses straight-line distance. OrderBy is stable, so on a tie the candidate listed
            // first wins.
            return new[] { new Point(5, 14), new Point(6, 13), new Point(6, 15) }
                .OrderBy(p => Vector2.Distance(new Vector2(p.X, p.Y), target)).First();
        }

        /// <summary>
        /// Waits up to 4 s for the ghost to stand on (6, 14). It reads Aggro's tile at that same
        /// frame and returns the ghost's chosen next tile.
        /// </summary>
        static Point AtJunction(Level level, B behavior, out Vector2 blinky)
        {
            ghostComponent gc = Ghost(level, behavior);
            TickUntil(() => gc.CurrentTile != null && gc.CurrentTile.GridPosition.X == 6 && gc.CurrentTile.GridPosition.Y == 14, 4f);
            blinky = new Vector2(ghostComponent.BlinkysTile.GridPosition.X, ghostComponent.BlinkysTile.GridPosition.Y);
            return new Point(gc.TargetTile.GridPosition.X, gc.TargetTile.GridPosition.Y);
        }

        [Fact]
        public void ShyReflectsTheAggroTileAndNearFoolishHeadsForItsCorner()
        {
            GameHost.Run(game =>
            {
                Level level = Play();
                level.Player.Position = Level.At(0, 10);
                level.Player.Rotation = 0f;
                // Eating 105 pellets leaves 149, the count at which the previous test saw Foolish
                // leave, so Shy and Foolish are both out.
                foreach (Point p in Level.Pellets().Take(105))
                    FoodOrganizer.Instance.checkFood(p.X, p.Y);

                Vector2 blinky;
                Point shy = AtJunction(level, B.Shy, out blinky);
                Vector2 ahead = new Vector2(0 + 2, 10);
                // Shy aims at Aggro's tile reflected through (2, 10): if Aggro stood on (10, 14),
                // the target would be (10, 14) + 2·(-8, -4) = (-6, 6). The nearest turn to that is
                // (5, 14) (√185 ≈ 13.6).
                Assert.Equal(Nearest(blinky + 2 * (ahead - blinky)), shy);
                Assert.NotEqual(Nearest(new Vector2(0, 10)), shy);

                // Near the player, Foolish aims at (0, 37), and here that gives a different turn
                // than following Aggro's tile would.
                Assert.Equal(Nearest(new Vector2(0, 37)), AtJunction(level, B.Foolish, out blinky));
                Assert.NotEqual(Nearest(blinky), Nearest(new Vector2(0, 37)));
            });
        }

        [Fact]
        public void FarFoolishFollowsTheAggroGhostsTile()
        {
            GameHost.Run(game =>
            {
                Level level = Play();
                // With the player at the far corner (27, 3), Foolish must follow Aggro's tile
                // instead of its own corner.
                level.Player.Position = Level.At(27, 3);
                foreach (Point p in Level.Pellets().Take(105))
                    FoodOrganizer.Instance.checkFood(p.X, p.Y);
                Vector2 blinky;
                Point foolish = AtJunction(level, B.Foolish, out blinky);
                Assert.Equal(Nearest(blinky), foolish);
                Assert.NotEqual(Nearest(new Vector2(0, 37)), foolish);
            });
        }

        [Fact]
        public void FrightenedGhostsTurnBlueThenBlinkThenReturn()
        {
            GameHost.Run(game =>
            {
                Level level = Play();
                GameHost.Tick(0.5f);
                EatTopLeftPowerPellet(level);
                OutOfReach(level);
                ghostComponent aggro = Ghost(level, B.Aggro);
                Assert.Equal("BlueMode", aggro.CurrentState.StateName);
                Assert.False(level.Ghosts[B.Aggro].Visible);
                // While frightened, the ghost is hidden and its shell, a cloned non-template
                // object, is mounted on it at link point "".
                Assert.Same(aggro.FightenedShell, level.Ghosts[B.Aggro].GetMountedObject(""));
                Assert.False(aggro.FightenedShell.IsTemplate);
                Assert.True(Ghost(level, B.Shy).BlueCapOn);

                // Blue must give way to blinking within 4.2 s, and blinking to Aggro's own state
                // within 1.9 s more.
                GameHost.Tick(4.2f);
                Assert.Equal("BlinkMode", aggro.CurrentState.StateName);
                Assert.True(Ghost(level, B.Shy).BlinkCapOn);
                GameHost.Tick(1.9f);
                Assert.StartsWith("RedAggro", aggro.CurrentState.StateName);
                Assert.True(level.Ghosts[B.Aggro].Visible);
                Assert.True(level.Ghosts[B.Shy].Visible);
            });
        }

        [Fact]
        public void GhostsSlowInTheTunnelSpeedUpInElroyAndGoBackWhenTheLevelIsBeaten()
        {
            GameHost.Run(game =>
            {
                Level level = Play();
                level.Player.Position = Level.At(0, 14);
                GameHost.Tick(0.2f);
                // Speeds are compared to 3 decimals: 13.5 (0.75 of 18) normally, 14.4 for Aggro
                // alone once FirstElroy is set, and 7.2 once Aggro is past X < 5.
                Assert.Equal(18f * 0.75f, level.Ghosts[B.Aggro].Physics.Velocity.Length(), 3);
                Globals.Globals.FirstElroy = true;
                GameHost.Tick(1f / 60f);
                Assert.Equal(18f * 0.8f, level.Ghosts[B.Aggro].Physics.Velocity.Length(), 3);
                Assert.Equal(18f * 0.75f, level.Ghosts[B.Tricky].Physics.Velocity.Length(), 3);
                TickUntil(() => level.Ghosts[B.Aggro].Position.X < 5f, 2f);
                Assert.Equal(18f * 0.4f, level.Ghosts[B.Aggro].Physics.Velocity.Length(), 3);

                // Pressing M beats the level at once: the ghosts are back on their start tiles in
                // LevelBeatState, and 5.1 s later Aggro is scattering.
                Level.PressKeys(Keys.M);
                Assert.Equal(new Vector2(14, 14.5f), level.Ghosts[B.Aggro].Position);
                Assert.Equal(new Vector2(14, 17.5f), level.Ghosts[B.Tricky].Position);
                Assert.Equal("LevelBeatState", State(level, B.Aggro));
                GameHost.Tick(5.1f);
                Assert.Equal("RedAggroScatterState", State(level, B.Aggro));
            });
        }

        [Fact]
        public void LastLifeEndsTheGameAndRecordsTheScore()
        {
            GameHost.Run(game =>
            {
                Level level = Play();
                Globals.Globals.LivesRemaining = 1;
                Globals.Globals.CurrentLevel = 3;
                GameHost.Tick(0.25f);
                Level.HoldKeys(Keys.Left);
                GameHost.Tick(0.1f);
                Level.HoldKeys(Keys.Up);
                GameHost.Tick(0.3f);
                Level.HoldKeys();
                int score = 0;
                // Keeps the last nonzero score, since game over resets it to 0, the condition that
                // ends the wait. The game must then reset lives to 5, the level to 1 and the
                // pellets to 254, record the score first as "Player1", pause and show the title.
                TickUntil(() => { if (Globals.Globals.CurrentScore > 0) score = Globals.Globals.CurrentScore; return Globals.Globals.CurrentScore == 0; }, 10f);
                Assert.True(score > 0);
                Assert.Equal(5, Globals.Globals.LivesRemaining);
                Assert.Equal(1, Globals.Globals.CurrentLevel);
                Assert.Equal(score, Globals.Globals.Stats.HighScores[0].Score);
                Assert.Equal("Player1", Globals.Globals.Stats.HighScores[0].Gametag);
                Assert.Equal(254, FoodOrganizer.Instance.FoodCount());
                Assert.True(RenveBex.Torque.Sim.ProcessList.Instance.IsPaused);
                Assert.True(level.Title.Visible);
            });
        }
    }
}
