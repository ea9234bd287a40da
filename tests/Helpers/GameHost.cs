/*
 * Runs test bodies one after another on a single background thread that drains a blocking queue,
 * so the game and its textures are made and used on one thread. Run queues a closure and blocks
 * the test's thread until it ends, rethrowing any exception from it. Before each body, StartGame
 * clears singleton instances and static globals through reflection, disposes the previous game,
 * points the storage variable at a temp folder and runs one frame of a new Game1. Bodies then use
 * Tick to advance the process list and Field to reach private or static state.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.GamerServices;
using RenveBex.Torque.Core;
using RenveBex.Torque.Sim;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SoltaDex.Tests
{
    /// <summary>
    /// Runs every test body on one thread that owns the game (MonoGame makes textures only on the
    /// thread that created the game). Each body starts with the engine's and the game's shared
    /// state as a fresh start leaves it, then a new Game1 run for one frame.
    /// </summary>
    public static class GameHost
    {
        /// <summary>
        /// Unbounded queue with one consumer; closures run one at a time in the order they were
        /// added.
        /// </summary>
        static readonly BlockingCollection<Action> Work = new BlockingCollection<Action>();
        /// <summary>
        /// The live game, null until the first StartGame; each StartGame disposes it and replaces
        /// it.
        /// </summary>
        static Game1 _game;

        /// <summary>
        /// Runs once, before GameHost is first used. Nothing here calls CompleteAdding, so the loop
        /// waits for work for the life of the process, and as a background thread it does not keep
        /// the process alive.
        /// </summary>
        static GameHost()
        {
            var thread = new Thread(() => { foreach (Action a in Work.GetConsumingEnumerable()) a(); });
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Kept across StartGame(keepStorage: true), so a restarted game sees files the earlier one
        /// wrote.
        /// </summary>
        public static string StorageRoot { get; private set; }

        public static void Run(Action<Game1> body)
        {
            // Carries the outcome from the worker thread back to the blocked caller.
            var done = new TaskCompletionSource<bool>();
            Work.Add(() =>
            {
                try
                {
                    StartGame();
                    body(_game);
                    done.SetResult(true);
                }
                catch (Exception e)
                {
                    // Catching here keeps the worker thread alive for later tests; the exception
                    // resurfaces in the caller.
                    done.SetException(e);
                }
            });
            // GetResult rethrows the body's own exception, not an AggregateException. A body that
            // calls Run would wait on the thread that must run it and never return.
            done.Task.GetAwaiter().GetResult();
        }

        /// <summary>A new Game1 after a reset of shared state; its first frame runs BeginRun.</summary>
        public static void StartGame(bool keepStorage = false)
        {
            // Shared state goes first, so the music thread finds no sound group while the old game goes.
            ResetSharedState();
            if (_game != null)
            {
                // The music manager singleton is cleared only when the old game had ended;
                // otherwise it carries into the new game.
                if (_game.gameOver)
                    ResetSingleton(typeof(Lordato.Music.MusicManager));
                _game.Dispose();
            }
            if (!keepStorage)
                StorageRoot = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "soltadex-tests-" + Guid.NewGuid().ToString("N"));
            // Set on every start, also when the root is kept, so the new game finds the same value
            // as StorageRoot.
            Environment.SetEnvironmentVariable("SOLTADEX_STORAGE", StorageRoot);
            _game = new Game1();
            _game.RunOneFrame();
        }

        public static void Tick(float seconds, float dt = 1f / 60f)
        {
            // The 1e-4 margin absorbs float drift: 0.3 s at 1/60 runs 18 steps, not 19. When
            // seconds is not a multiple of dt, the last step overshoots, e.g. 0.02 runs 2 steps
            // (about 0.033 s); zero or less runs none.
            for (float t = 0; t < seconds - 1e-4f; t += dt)
                ProcessList.Instance.Tick(dt);
        }

        public static T Field<T>(object target, string name)
        {
            // Passing a Type means a static field of that type, not a field of System.Type.
            Type type = target as Type ?? target.GetType();
            FieldInfo field = null;
            // GetField does not return private fields declared on a base class, so each base type
            // is searched in turn.
            for (Type t = type; field == null && t != null; t = t.BaseType)
                field = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
            // A name found on no type leaves field null and throws here; a wrong T throws at the
            // cast.
            return (T)field.GetValue(target is Type ? null : target);
        }

        static void SetStatic(Type type, string name, object value)
        {
            // Unlike Field, this looks only on the given type, not its base types.
            type.GetField(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);
        }

        static void ResetSingleton(Type type)
        {
            // Relies on a static field named _instance; a type without one throws inside
            // SetStatic.
            SetStatic(type, "_instance", null);
        }

        /// <summary>The storage device as a fresh start finds it: not chosen yet.</summary>
        public static void ResetStorage()
        {
            ResetSingleton(typeof(RenveBex.Torque.Storage.StorageManager));
        }

        /// <summary>Puts the test-only paid switch of the billing stand-in on.</summary>
        public static void SetPaid()
        {
            SetStatic(typeof(Guide), "isTrialMode", false);
        }

        static void ResetSharedState()
        {
            // Each listed type loses its shared instance before the new game starts.
            foreach (Type t in new[] {
                typeof(TorqueObjectDatabase), typeof(ProcessList), typeof(InputManager), typeof(RenveBex.Torque.GameUtil.EventRouter),
                typeof(RenveBex.Torque.Util.FSM), typeof(RenveBex.Torque.GUI.GUICanvas), typeof(RenveBex.Torque.Platform.GuideGameManager),
                typeof(RenveBex.Torque.Storage.StorageManager), typeof(RenveBex.Torque.GameUtil.SoundManager),
                typeof(map.FoodOrganizer), typeof(map.entireMap), typeof(player.LifeManager), typeof(GayPakMan.gui.MenuController),
                typeof(TalbeRix.WorldView), typeof(TalbeRix.GUIOverlayView), typeof(TalbeRix.SuperView) })
                ResetSingleton(t);

            SetStatic(typeof(Guide), "isTrialMode", true);
            // No gamer is signed in at the start of a test.
            Gamer.SignedInGamers.Clear();

            Globals.Globals.KonamiCode = false;
            Globals.Globals.PowerUp = null;
            Globals.Globals.GamePaused = false;
            Globals.Globals.CurrentLevel = 1;
            Globals.Globals.CurrentScore = 0;
            Globals.Globals.FirstElroy = false;
            Globals.Globals.SecondElroy = false;
            Globals.Globals.LivesRemaining = 5;
            Globals.Globals.MaxSpeed = 18f;
            Globals.Globals.ConstantlyMoving = true;
            Globals.Globals.SharkMode = true;
            Globals.Globals.DebugMode = false;
            Globals.SignInGlobals.GamerTag = "";
            Globals.SignInGlobals.PlayerId = 0;
            TalbeRix.Storage.StoredStats.saveTrys = 0;

            ghosts.ghostComponent.scatterTime = 0f;
            ghosts.ghostComponent.nextScatter = 5f;
            ghosts.ghostComponent.currentScattter = 0;
            ghosts.ghostComponent.FrightTime = 0f;
            ghosts.ghostComponent.GhostsEaten = 0;
            ghosts.ghostComponent.BlinkysTile = null;
            // The static lists are emptied in place, so the same list objects stay and lose points
            // and alleys from the previous level.
            Field<List<Microsoft.Xna.Framework.Point>>(typeof(ghosts.slowTunnel), "_tunnel").Clear();
            Field<List<Microsoft.Xna.Framework.Point>>(typeof(ghosts.blindAlley), "points").Clear();
            Field<List<ghosts.blindAlley>>(typeof(ghosts.blindAlley), "alleys").Clear();
        }
    }
}
