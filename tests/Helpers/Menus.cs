/*
 * Builds the pause menu and its four submenus from labelled option templates and picture
 * templates, and lets tests find labels by text, check their highlight colour and press pad
 * buttons. Build uses Level's Template and Make, so it runs inside a GameHost body as Level.Build
 * does.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using RenveBex.Torque.Core;
using RenveBex.Torque.GUI;
using RenveBex.Torque.T2D;
using GayPakMan.gui;
using TalbeRix.GUI;

namespace SoltaDex.Tests
{
    /// <summary>The pause menu and its submenus as the scene makes them, in the GUI camera's area.</summary>
    public static class Menus
    {
        static T2DSceneObject Option(string name)
        {
            // A 20 by 3 template whose label text equals its name.
            return Level.Template<T2DSceneObject>(name, new Vector2(20, 3), new GUIViewTextElement { OurSample = GUIViewTextElement.LongestTextSample.TheQuickBrownFox, Text = name });
        }

        static T2DSceneObject Picture(string name)
        {
            // A 3 by 3 template with no components.
            return Level.Template<T2DSceneObject>(name, new Vector2(3, 3));
        }

        static T2DSceneObject Menu(string name, TorqueComponent component)
        {
            // All five menus share one position and size: 40 by 30 centred at (0, -100).
            var obj = Level.Make<T2DSceneObject>(name, new Vector2(0, -100), new Vector2(40, 30), component);
            TorqueObjectDatabase.Instance.Register(obj);
            return obj;
        }

        public static void Build()
        {
            Menu("mainMenu", new MainMenu { Resume = Option("Resume"), HighScores = Option("High Scores"), Sound = Option("Sound"),
                GameSpeed = Option("Game Speed"), Credits = Option("Credits"), Exit = Option("Exit") });
            var scores = new HighScoreMenu { HighScoreInfo = Option("High Scores") };
            for (int i = 1; i <= 10; i++)
            {
                T2DSceneObject row = Option("score" + i);
                // Ten rows, one per HighScore1 to HighScore10 property, from y -109.5 for row 1
                // down to -87 for row 10 in 2.5 steps.
                row.Position = new Vector2(5, -112 + 2.5f * i);
                typeof(HighScoreMenu).GetProperty("HighScore" + i).SetValue(scores, row);
            }
            Menu("highScoreMenu", scores);
            Menu("soundMenu", new SoundMenu { Effects = Option("Effects"), Music = Option("Music"), Play = Picture("play"), A_Button = Picture("a"), Back = Picture("back"), B_Button = Picture("b") });
            Menu("gameSpeedMenu", new GameSpeedMenu { GameSpeed = Option("Game Speed: "), ConstantMoving = Option("Shark Mode"), Back = Picture("back"), B_Button = Picture("b") });
            Menu("creditsMenu", new CreditsMenu { MusicCredit = Option("Music by"), SoundEffectsCredit = Option("Effects by"), GameEngineCredit = Option("Engine"),
                ProgrammingCredits = Option("Programming"), B_Button = Picture("b") });
        }

        /// <summary>The registered option labels, by their text.</summary>
        public static List<GUIViewTextElement> Labels()
        {
            // Templates are skipped, so only registered non-template objects carrying a label
            // count.
            return TorqueObjectDatabase.Instance.FindObjects<T2DSceneObject>().Where(o => !o.IsTemplate)
                .Select(o => o.Components.FindComponent<GUIViewTextElement>()).Where(l => l != null).ToList();
        }

        public static GUIViewTextElement Label(string text)
        {
            // Single requires exactly one label with that text and throws on none or on several.
            return Labels().Single(l => l.Text == text);
        }

        public static bool Highlighted(GUIViewTextElement label)
        {
            // Exact colour equality; any other colour counts as not highlighted.
            return label.TextColor == Color.Aquamarine;
        }

        /// <summary>A press and release on pad 1, then the quarter second the menus wait between inputs.</summary>
        public static void Press(params Buttons[] buttons)
        {
            foreach (Buttons b in buttons)
            {
                Level.PressPad(0, b);
                // 0.3 s is 18 ticks at 1/60, a little more than the quarter second, so the next
                // press is not ignored.
                GameHost.Tick(0.3f);
            }
        }
    }
}
