/*
 * Runs the game once and checks what startup leaves behind. It expects no high scores and each
 * scene camera bound to its view. It expects the world view, the GUI overlay and the canvas
 * content to share one SuperView. It expects every 2D scene object in the current scene graph, and
 * a named music cue playing on a background thread.
 */
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework.Audio;
using RenveBex.Torque.Core;
using RenveBex.Torque.GUI;
using RenveBex.Torque.T2D;
using TalbeRix;
using Xunit;

namespace SoltaDex.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstFrameLeavesStatsViewsOneSceneGraphAndMusic()
        {
            GameHost.Run(game =>
            {
                Assert.Empty(Globals.Globals.Stats.HighScores);

                var world = TorqueObjectDatabase.Instance.FindObject("WorldCamera") as T2DSceneCamera;
                var gui = TorqueObjectDatabase.Instance.FindObject("GUICamera") as T2DSceneCamera;
                Assert.Same(world, WorldView.Instance.Camera);
                Assert.Same(gui, GUIOverlayView.Instance.Camera);
                Assert.Equal(new Microsoft.Xna.Framework.Vector2(0, -100), gui.Position);
                Assert.Same(SuperView.Instance, WorldView.Instance.Folder);
                Assert.Same(SuperView.Instance, GUIOverlayView.Instance.Folder);
                Assert.Same(SuperView.Instance, GUICanvas.Instance.ContentControl);
                Assert.Equal(GUICanvas.Instance.Area, WorldView.Instance.Size);

                T2DSceneGraph graph = TorqueObjectDatabase.Instance.CurrentSceneGraph;
                Assert.NotNull(graph);
                // Every ISceneObject2D registered with the database must point at this same graph,
                // so any object left on another graph fails here.
                Assert.All(TorqueObjectDatabase.Instance.FindObjects<ISceneObject2D>(), o => Assert.Same(graph, o.SceneGraph));

                // The music player is reached by field name because the test needs its current
                // cue, which the manager does not expose here.
                object player = GameHost.Field<object>(Lordato.Music.MusicManager.Instance, "_musicPlayer");
                Cue playing = null;
                // Polls up to 40 times with 50 ms sleeps, about two seconds in all. It stops as
                // soon as a cue exists and is playing, since the cue may not be set yet when the
                // first frame returns.
                for (int i = 0; i < 40 && (playing == null || !playing.IsPlaying); i++)
                {
                    Thread.Sleep(50);
                    playing = GameHost.Field<Cue>(player, "CurrentPlaying");
                }
                Assert.Equal("WhoLikesToParty", playing.Name);
                Assert.True(playing.IsPlaying);
                // A background thread does not keep the process alive, so the music cannot hold
                // the test host open after the game closes.
                Assert.True(GameHost.Field<Thread>(Lordato.Music.MusicManager.Instance, "_musicThread").IsBackground, "the music thread would outlive the window");
            });
        }
    }
}
