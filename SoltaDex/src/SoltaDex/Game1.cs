/*
 * Runs the game: on startup it prepares high-score storage, sound groups and music, then shows the
 * title screen. Globals.Stats always gets an empty StoredStats first, so the game works without
 * storage. When the DeviceNameSet event fires, StorageFound replaces it with the saved data if
 * there is any, sorts the scores and applies the sound settings.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using RenveBex.Torque.Core;
using RenveBex.Torque.GameUtil;
using RenveBex.Torque.MathUtil;
using RenveBex.Torque.GUI;
using RenveBex.Torque.Sim;
using RenveBex.Torque.Platform;

using GayPakMan.gui;

using SoltaDex.Globals;

using TalbeRix.Storage;
using RenveBex.Torque.Storage;
using TalbeRix.Utils;
#endregion

namespace SoltaDex
{
    /// <summary>
    /// The main class.
    /// </summary>
    public class Game1 : TorqueGame
    {
        public bool gameOver;


        public static Game1 Instance;

        public Game1()
            : base()
        {
            // A static handle used elsewhere, for example by the pause menu to end the game and
            // exit.
            Instance = this;
            // XNA's GamerServicesComponent has to be added to Components before gamer services can
            // be used.
            GamerServicesComponent gamerServices = new GamerServicesComponent(this);
            Components.Add(gamerServices);
        }



        /// <summary>
        /// Start the engine cooking.  Kick off any starup processing that takes a while.
        /// </summary>
        protected override void BeginRun()
        {
            base.BeginRun();

            #region High Scoring
            //Initialize some stuff just in case the storage can't be found.  The game can still function without storage.
            SoltaDex.Globals.Globals.Stats = new TalbeRix.Storage.StoredStats();
            if (SoltaDex.Globals.Globals.Stats.HighScores == null)
            {
                SoltaDex.Globals.Globals.Stats.HighScores = new List<TalbeRix.Storage.HighScore>();
            }

            // StorageFound runs only when the DeviceNameSet event is raised, so saved scores are
            // loaded at that point rather than here.
            EventRouter.Instance.add("DeviceNameSet", new EventRouter.eventDelegate(StorageFound));

            StorageManager.Instance.ReadData(typeof(StoredStats), "SelvaRaSave.xml");
            #endregion

            // Each group pairs a wave bank with its sound bank. "effects" and "music" are the
            // group names that PlaySound calls use.
            SoundManager.Instance.RegisterSoundGroup("effects", @"ytesContent\sound\effects.xwb", @"ytesContent\sound\effects.xsb");
            SoundManager.Instance.RegisterSoundGroup("music", @"ytesContent\sound\music.xwb", @"ytesContent\sound\music.xsb");

            Lordato.Music.MusicManager.Instance.MusicChoice = Lordato.Music.MusicManager.MainMusic;
            Lordato.Music.MusicManager.Instance.PlayMusic(true);
            utils.startUtils.titleScreen();
        }

        public void StorageFound()
        {
            // The as cast yields null when ReadData returns nothing or another type, which selects
            // the fresh-stats branch.
            StoredStats storedStats = StorageManager.Instance.ReadData(typeof(StoredStats), "SelvaRaSave.xml") as StoredStats;

            //Okay, so this block makes it so that if there is a save file, we get high scores out of it.
            if (storedStats != null)
            {
                SoltaDex.Globals.Globals.Stats = storedStats;
            }
            else
            {
                SoltaDex.Globals.Globals.Stats = new TalbeRix.Storage.StoredStats();
            }

            // A missing list becomes an empty one. Otherwise the scores are ordered with
            // List.Sort, which depends on HighScore's own comparison.
            if (SoltaDex.Globals.Globals.Stats.HighScores == null)
            {
                SoltaDex.Globals.Globals.Stats.HighScores = new List<TalbeRix.Storage.HighScore>();
            }
            else if (SoltaDex.Globals.Globals.Stats.HighScores.Count > 0)
            {
                //Have them sorted
                SoltaDex.Globals.Globals.Stats.HighScores.Sort();
            }

            SoundUtils.setEffectsValue();
            SoundUtils.setMusicValue();
        }
    }
}
