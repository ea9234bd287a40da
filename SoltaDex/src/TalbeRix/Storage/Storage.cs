/*
 * Holds the data kept in the player's storage: effects and music volume, both defaulting to 1, and
 * a list of high scores sorted from highest to lowest. save writes the global Stats object to an
 * XML file through the storage manager and does nothing in trial mode. When storage is not yet
 * valid, save asks the storage manager to set the storage name instead of saving.
 */
namespace TalbeRix.Storage
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using RenveBex.Torque.Core;
    using RenveBex.Torque.GameUtil;
    using RenveBex.Torque.Materials;
    using RenveBex.Torque.Sim;
    using RenveBex.Torque.T2D;
    using RenveBex.Torque.Storage;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using TalbeRix.Storage;
    using Microsoft.Xna.Framework.GamerServices;

    public class StoredStats
    {
        [XmlIgnore]
        public const string StorageName = "SelvaRa - Storage";

        [XmlIgnore]
        public static int saveTrys;

        public float EffectsVolume = 1f;
        public float MusicVolume = 1f;

        public List<HighScore> HighScores = new List<HighScore>();
       
        /// <summary>
        /// Adds the score and then re-sorts with HighScore.CompareTo, so index 0 holds the highest
        /// score. The list is never trimmed here.
        /// </summary>
        public void addScore(HighScore newScore)
        {
            HighScores.Add(newScore);
            HighScores.Sort();
        }


        public static void save()
        {
            if (Guide.IsTrialMode)
                return;
            if (!StorageManager.Instance.StorageIsValid)
            {
                // Counts invalid-storage attempts in a static field that is never reset. Calls 1
                // to 4 request the storage name, and later calls skip that request, though any
                // call still saves once storage is valid.
                saveTrys++;
                if (saveTrys > 4)
                    return;
                StorageManager.Instance.SetStorageName(StoredStats.StorageName);
                return;
            }
            StorageManager.Instance.SaveData(SoltaDex.Globals.Globals.Stats, @"SelvaRaSave.xml");
        }
    }



    public class HighScore : IComparable
    {
        public int Score;
        public string Gametag = "";

        public HighScore()
        {
        }

        public HighScore(int _score, string _gt)
        {
            Score = _score;
            Gametag = _gt;
        }

        /// <summary>
        /// Reverses the usual order so that sorting puts higher scores first. For example, this at
        /// 100 compared with 250 returns 1, placing 250 ahead. A null argument sorts after this
        /// item.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
                return 1;

            HighScore otherScore = obj as HighScore;

            if (otherScore.Score > Score)
                return 1;
            else if (otherScore.Score == Score)
                return 0;
            else
                return -1;
        }

    }
}
