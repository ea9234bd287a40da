/*
 * Tests the game's on-screen readouts and HUD pieces inside GameHost.Run: text readouts driven by
 * DataTracker, life icons, level indicators, bonus fruit with its floating score pop-up, and the
 * ready text. Each test builds a level, registers extra scene objects through
 * TorqueObjectDatabase, advances simulated time with GameHost.Tick and then checks globals or the
 * GUIText behind a readout. Readout creates and registers a tracked text object. Label finds the
 * GUIText owned by that object's text component. PopUp locates the score pop-up that appears after
 * a bonus fruit is eaten.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using RenveBex.Torque.Core;
using RenveBex.Torque.GUI;
using RenveBex.Torque.T2D;
using SoltaDex.ghosts;
using SoltaDex.map;
using SoltaDex.player;
using TalbeRix;
using TalbeRix.GUI;
using Xunit;

namespace SoltaDex.Tests
{
    public class HudTests
    {
        /// <summary>
        /// Creates a 10 by 2 scene object carrying an InSceneTextElement and a DataTracker set to
        /// the given type, then registers it so it takes part in later ticks. The 10 by 2 size
        /// fixes where the label lands: at position (4, 1) its top-left corner is (4 - 5, 1 - 1) =
        /// (-1, 0), which the score test checks.
        /// </summary>
        static T2DSceneObject Readout(DataTracker.DataTracking type, Vector2 position)
        {
            var obj = Level.Make<T2DSceneObject>(null, position, new Vector2(10, 2), new InSceneTextElement(), new DataTracker { OurDataType = type });
            TorqueObjectDatabase.Instance.Register(obj);
            return obj;
        }

        /// <summary>The one registered score pop-up.</summary>
        static T2DSceneObject PopUp()
        {
            // Template objects are skipped so only live clones count. Single throws when no
            // pop-up, or more than one, is registered, so a test fails rather than reading the
            // wrong object.
            return TorqueObjectDatabase.Instance.FindObjects<T2DSceneObject>().Single(o => !o.IsTemplate && o.Components.FindComponent<Ape.Physics.eatenScoreMover>() != null);
        }

        static GUIText Label(T2DSceneObject owner)
        {
            // The cast to object lets ?? pick between two unrelated component types. An in-scene
            // element wins when the owner has both.
            object element = (object)owner.Components.FindComponent<InSceneTextElement>() ?? owner.Components.FindComponent<GUIViewTextElement>();
            // The GUIText is read from the element's private _guiText field through
            // GameHost.Field, because the tests need its Folder, Position, Text and Style.
            return GameHost.Field<GUIText>(element, "_guiText");
        }

        [Fact]
        public void ScoreLabelReadsTheScoreAfterAPelletIsEaten()
        {
            GameHost.Run(game =>
            {
                Level level = Level.Build();
                level.RemoveGhosts();
                T2DSceneObject score = Readout(DataTracker.DataTracking.CurrentScore, new Vector2(4, 1));
                // The owner object itself stays hidden, so only the GUI label draws the score.
                Assert.False(score.Visible);
                Assert.Same(WorldView.Instance, Label(score).Folder);
                // The label sits at the owner's top-left corner converted to screen space. Created
                // at (4, 1) with size (10, 2), that corner is (-1, 0).
                Assert.Equal(WorldView.Instance.toScreenCoordinates(new Vector2(-1, 0)), Label(score).Position);
                level.StartOnPad(0);
                GameHost.Tick(0.25f);
                // Moving left from the start pad for 0.3 s eats at least one pellet, so the score
                // is no longer "0" when the label is compared.
                Level.HoldKeys(Keys.Left);
                GameHost.Tick(0.3f);
                Level.HoldKeys();
                Assert.Equal(Globals.Globals.CurrentScore.ToString(), Label(score).Text);
                Assert.NotEqual("0", Label(score).Text);
                Assert.Equal(Color.HotPink, ((GUITextStyle)Label(score).Style).TextColor[0]);
            });
        }

        [Fact]
        public void HighScoreLabelShowsTheBestStoredScoreOrNothing()
        {
            GameHost.Run(game =>
            {
                Level.Build();
                T2DSceneObject best = Readout(DataTracker.DataTracking.HighScore, new Vector2(4, 1));
                // Two frames at 60 fps give the tracker a chance to update before the text is
                // read.
                GameHost.Tick(2f / 60f);
                // With no stored scores the label is empty rather than "0".
                Assert.Equal("", Label(best).Text);
                Globals.Globals.Stats.addScore(new TalbeRix.Storage.HighScore(700, "a"));
                Globals.Globals.Stats.addScore(new TalbeRix.Storage.HighScore(1200, "b"));
                GameHost.Tick(2f / 60f);
                // The label shows the larger of the two stored scores, 1200, not the one added
                // last.
                Assert.Equal("1200", Label(best).Text);
            });
        }

        [Fact]
        public void DebugReadoutsAreBlankOutsideDebugModeAndShowMinutesAndSeconds()
        {
            GameHost.Run(game =>
            {
                Level.Build();
                var types = new[] { DataTracker.DataTracking.NextScatter, DataTracker.DataTracking.FrightenedMode, DataTracker.DataTracking.CurrentLevel, DataTracker.DataTracking.FPS };
                // Readouts are stacked 3 units apart, at y = 1, 4, 7 and 10, in the same order as
                // types, so readouts[i] tracks types[i].
                var readouts = types.Select((t, i) => Readout(t, new Vector2(4, 1 + 3 * i))).ToArray();
                GameHost.Tick(2f / 60f);
                // Outside debug mode every debug readout stays blank, including FPS.
                Assert.All(readouts, r => Assert.Equal("", Label(r).Text));

                Globals.Globals.DebugMode = true;
                // 125.7 s is 2 min 5.7 s. After the 1.1 s tick the frightened readout shows 2:05,
                // so times are shown as minutes and two-digit seconds.
                ghostComponent.FrightTime = 125.7f;
                GameHost.Tick(1.1f);
                Assert.Equal("0:05", Label(readouts[0]).Text);
                Assert.Equal("2:05", Label(readouts[1]).Text);
                Assert.Equal("Level: 1", Label(readouts[2]).Text);
                // Only the prefix is compared because the measured rate varies slightly. The
                // simulated ticks run near 60 frames per second.
                Assert.StartsWith("FPS: 6", Label(readouts[3]).Text);
            });
        }

        [Fact]
        public void LabelsOffTheCanvasDetachAndComeBack()
        {
            GameHost.Run(game =>
            {
                Level.Build();
                T2DSceneObject score = Readout(DataTracker.DataTracking.CurrentScore, new Vector2(4, 1));
                // x = 70 puts the owner off the canvas. The next tick moves the label out of
                // WorldView.
                score.Position = new Vector2(70, 1);
                GameHost.Tick(1f / 60f);
                Assert.NotSame(WorldView.Instance, Label(score).Folder);
                score.Position = new Vector2(10, 10);
                GameHost.Tick(1f / 60f);
                Assert.Same(WorldView.Instance, Label(score).Folder);

                // Deleting the owner also pulls its label out of WorldView, so a dead object
                // leaves nothing drawn behind.
                score.MarkForDelete = true;
                GameHost.Tick(1f / 60f);
                Assert.NotSame(WorldView.Instance, Label(score).Folder);
            });
        }

        [Fact]
        public void FontChoiceGrowsWithTheOwnersSize()
        {
            GameHost.Run(game =>
            {
                int Font(Vector2 size)
                {
                    // The owner is placed at y = -100, far from the maze. A GUIViewTextElement
                    // sized to the given sample is used here, not an in-scene element.
                    var obj = Level.Make<T2DSceneObject>(null, new Vector2(0, -100), size, new GUIViewTextElement { OurSample = GUIViewTextElement.LongestTextSample.TheQuickFox });
                    TorqueObjectDatabase.Instance.Register(obj);
                    string font = ((GUITextStyle)Label(obj).Style).FontType;
                    // The font name ends in a number after a fixed path prefix. Stripping the
                    // prefix and parsing the rest gives a size that can be compared.
                    return int.Parse(font.Substring(@"ytesContent\font\BankGothic".Length));
                }
                int small = Font(new Vector2(6, 1)), large = Font(new Vector2(12, 3));
                Assert.True(large > small, large + " <= " + small);
                // Labels from GUIViewTextElement are placed in GUIOverlayView rather than
                // WorldView.
                Assert.Same(GUIOverlayView.Instance, Label(TorqueObjectDatabase.Instance.FindObjects<T2DSceneObject>().Last()).Folder);
            });
        }

        [Fact]
        public void LostLivesHideTheRightmostIconsAndFiveShowsThemAll()
        {
            GameHost.Run(game =>
            {
                Level level = Level.Build();
                Globals.Globals.LivesRemaining = 3;
                LifeManager.Instance.setLives();
                // A second call with the same count leaves the same three icons visible, so
                // repeated calls don't hide more icons.
                LifeManager.Instance.setLives();
                // With 3 lives the icons are hidden from the right: the first three stay visible
                // and the last two are hidden.
                Assert.Equal(new[] { true, true, true, false, false }, level.Lives.Select(l => l.Visible));
                Globals.Globals.LivesRemaining = 5;
                LifeManager.Instance.setLives();
                Assert.True(level.Lives.All(l => l.Visible));
            });
        }

        [Fact]
        public void LevelIndicatorsShowTheirLevelsFruitAndShiftPastLevelSeven()
        {
            GameHost.Run(game =>
            {
                Level.Build();
                var indicators = Enumerable.Range(1, 7).Select(i =>
                {
                    // Indicator i sits at column 27 - i, so indicator 1 is at column 26 and
                    // indicator 7 at column 20.
                    var obj = Level.Make<T2DAnimatedSprite>(null, Level.At(27 - i, 35), Vector2.One, new whatLevelIndicators { OurIndex = i });
                    TorqueObjectDatabase.Instance.Register(obj);
                    return obj;
                }).ToArray();
                Globals.Globals.CurrentLevel = 3;
                GameHost.Tick(1f / 60f);
                // On level 3 only indicators 1 to 3 show. Their frames are 0, 1 and 2, and their
                // animation is paused so each stays on its own frame.
                Assert.Equal(new[] { true, true, true, false, false, false, false }, indicators.Select(i => i.Visible));
                Assert.Equal(new uint[] { 0, 1, 2 }, indicators.Take(3).Select(i => i.CurrentFrame));
                Assert.True(indicators[0].AnimationPaused);

                // Level 10 is past the seven indicators, so all of them show and their frames
                // shift. The first indicator moves from frame 0 to frame 2, and the seventh shows
                // frame 5.
                Globals.Globals.CurrentLevel = 10;
                GameHost.Tick(1f / 60f);
                Assert.All(indicators, i => Assert.True(i.Visible));
                Assert.Equal(2u, indicators[0].CurrentFrame);
                Assert.Equal(5u, indicators[6].CurrentFrame);
            });
        }

        [Fact]
        public void BonusFruitAppearsAndEatingItPopsUpAFloatingValue()
        {
            GameHost.Run(game =>
            {
                Level level = Level.Build();
                level.RemoveGhosts();
                // An object with the Invisible component is hidden as soon as it is registered.
                var marker = Level.Make<T2DSceneObject>(null, Vector2.Zero, Vector2.One, new Ape.Physics.Invisible());
                TorqueObjectDatabase.Instance.Register(marker);
                Assert.False(marker.Visible);
                level.StartOnPad(0);
                GameHost.Tick(0.25f);
                // Only pellets above row 20 are used, so none of them lie in the player's path
                // from the start pad.
                var pellets = Level.Pellets().Where(p => p.Y < 20).ToList();
                // 254 - 170 = 84 pellets are eaten here, leaving 170, and the bonus must still be
                // hidden. Eating the pellet at index 84 (the 85th) leaves 169 and brings the bonus
                // out.
                foreach (Point p in pellets.Take(254 - 170))
                    FoodOrganizer.Instance.checkFood(p.X, p.Y);
                GameHost.Tick(1f / 60f);
                Assert.False(level.Bonus.Visible);
                FoodOrganizer.Instance.checkFood(pellets[254 - 170].X, pellets[254 - 170].Y);
                GameHost.Tick(1f / 60f);
                Assert.True(level.Bonus.Visible);
                // On level 1 the bonus shows frame 0.
                Assert.Equal(0u, level.Bonus.CurrentFrame);

                int score = Globals.Globals.CurrentScore, food = FoodOrganizer.Instance.FoodCount();
                level.Player.Position = level.Bonus.Position;
                GameHost.Tick(1f / 60f);
                Assert.False(level.Bonus.Visible);
                // Moving onto the fruit may also eat pellets during that tick. The expected score
                // is the fruit's 100 plus 10 for each pellet whose count dropped.
                Assert.Equal(score + 100 + 10 * (food - FoodOrganizer.Instance.FoodCount()), Globals.Globals.CurrentScore);
                T2DSceneObject popup = PopUp();
                Assert.Equal("100", popup.Components.FindComponent<InSceneTextElement>().Text);
                // The pop-up object itself is hidden. Its value is drawn by the label, which the
                // next lines read.
                Assert.False(popup.Visible);
                float y = popup.Position.Y;
                GameHost.Tick(1f);
                // The pop-up climbs 2 units in 1 s. The y value is compared to one decimal place.
                Assert.Equal(y - 2f, popup.Position.Y, 1);
                Assert.Equal("100", Label(popup).Text);
                GameHost.Tick(2.1f);
                // About 3.1 s after the fruit is eaten, the pop-up has unregistered itself.
                Assert.False(popup.IsRegistered);
            });
        }

        [Fact]
        public void BonusFruitIsTheNewLevelsAfterReset()
        {
            GameHost.Run(game =>
            {
                Level level = Level.Build();
                level.RemoveGhosts();
                // Only one of the two M presses, before and after starting on the pad, advances
                // the level, as the check for level 2 shows.
                Level.PressKeys(Keys.M);
                level.StartOnPad(0);
                Level.PressKeys(Keys.M);
                Assert.Equal(2, Globals.Globals.CurrentLevel);
                Globals.Globals.CurrentLevel = 6;
                // Level is forced to 6 before this M press. The fruit then reflects the level
                // reached by this press: frame 4 and a value of 1000.
                Level.PressKeys(Keys.M);
                // 5.3 s covers the wait of just over 5 s before the player reappears after a level
                // change, seen in the maze tests.
                GameHost.Tick(5.3f);
                // 254 - 169 = 85 pellets, the same count that made the bonus appear in the
                // previous test.
                foreach (Point p in Level.Pellets().Where(p => p.Y < 20).Take(254 - 169))
                    FoodOrganizer.Instance.checkFood(p.X, p.Y);
                GameHost.Tick(1f / 60f);
                Assert.True(level.Bonus.Visible);
                Assert.Equal(4u, level.Bonus.CurrentFrame);

                level.Player.Position = level.Bonus.Position;
                GameHost.Tick(1f / 60f);
                T2DSceneObject popup = PopUp();
                Assert.Equal("1000", popup.Components.FindComponent<InSceneTextElement>().Text);
            });
        }

        [Fact]
        public void ReadyTextShowsAfterALevelIsBeatenAndGoes()
        {
            GameHost.Run(game =>
            {
                Level level = Level.Build();
                level.RemoveGhosts();
                level.StartOnPad(0);
                GameHost.Tick(5.1f);
                // Just after the game starts, no ready text clone is registered.
                Assert.Equal(0, Level.Clones(Level.ReadyTextSize));

                Level.PressKeys(Keys.M);
                // After M beats the level, the ready text and its background appear between 1.9 s
                // and 2.1 s, and are gone again 3 s later.
                GameHost.Tick(1.9f);
                Assert.Equal(0, Level.Clones(Level.ReadyTextSize));
                GameHost.Tick(0.2f);
                Assert.Equal(1, Level.Clones(Level.ReadyTextSize));
                Assert.Equal(1, Level.Clones(Level.ReadyBackgroundSize));
                GameHost.Tick(3f);
                Assert.Equal(0, Level.Clones(Level.ReadyTextSize));
                Assert.Equal(0, Level.Clones(Level.ReadyBackgroundSize));

                // Built menus let the Start button act. Start on the pad removes the ready text
                // and background on the next frame instead of waiting out the timer.
                Menus.Build();
                Level.PressKeys(Keys.M);
                GameHost.Tick(2.1f);
                Assert.Equal(1, Level.Clones(Level.ReadyTextSize));
                Level.PressPad(0, Microsoft.Xna.Framework.Input.Buttons.Start);
                GameHost.Tick(1f / 60f);
                Assert.Equal(0, Level.Clones(Level.ReadyTextSize));
                Assert.Equal(0, Level.Clones(Level.ReadyBackgroundSize));
            });
        }
    }
}
