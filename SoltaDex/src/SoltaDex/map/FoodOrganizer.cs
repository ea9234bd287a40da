/*
 * Tracks the food and special items left in a maze, keyed by grid cell, and turns each one eaten
 * into score, sound and level progress. addFood and addSpecial fill two dictionaries as a level is
 * built. checkFood and checkSpecial are then called with a cell to consume whatever is there.
 * Whichever call empties the last of both dictionaries runs beatLevel, which clears the state,
 * advances the level and broadcasts LevelBeat. Callers share one instance through Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenveBex.Torque.Core;
using RenveBex.Torque.T2D;
using Microsoft.Xna.Framework;
using RenveBex.Torque.Sim;
using RenveBex.Torque.GameUtil;
using Lordato.Music;
using TalbeRix.Menu;

namespace SoltaDex.map
{
    public class FoodOrganizer
    {
        #region Variables
        // Private
        Dictionary<int, T2DStaticSprite> foods = new Dictionary<int, T2DStaticSprite>();
        /// <summary>
        /// Uneaten specials under the same key scheme; these values are registered scene clones,
        /// which is why clearing them also marks each one for deletion.
        /// </summary>
        Dictionary<int, T2DStaticSprite> specials = new Dictionary<int, T2DStaticSprite>();

        // Static
        private static FoodOrganizer _instance;
        #endregion ////////////////////////////////////////////////////////////////////
        #region Constants
        /// <summary>
        /// Event name raised through EventRouter once both dictionaries are empty.
        /// </summary>
        public const string LevelBeat = "LevelBeat";
        #endregion ////////////////////////////////////////////////////////////////////
        #region Properties (Static < Public)
        /// <summary>
        /// Created on first access and shared by every caller afterwards, so the collections
        /// persist between levels until clearFood runs.
        /// </summary>
        public static FoodOrganizer Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new FoodOrganizer();
                }
                return _instance;
            }
        }
        #endregion Properties /////////////////////////////////////////////////////////
        #region Methods (Instance < Public)
        /// <summary>
        /// Empties both collections; only specials are marked for deletion, because food entries
        /// were never registered with the object database.
        /// </summary>
        public void clearFood()
        {
            foods.Clear();
            foreach (KeyValuePair<int, T2DStaticSprite> p in specials)
            {
                p.Value.MarkForDelete = true;
            }
            specials.Clear();
        }

        public int FoodCount()
        {
            return foods.Count;
        }

        /// <summary>
        /// Shows the food sprite for the cell through FoodAndSpecialSprites when that singleton
        /// exists, then records the cell; Dictionary.Add throws if the same cell is added twice
        /// before clearFood.
        /// </summary>
        public void addFood(int x, int y, Vector2 Position)
        {
            if(FoodAndSpecialSprites.Instance != null)
            {
                FoodAndSpecialSprites.Instance.makeFoodVisible(x,y);
            }
            // The key keeps cells apart only while y stays within 0 to 99: cell (12, 5) gives
            // 1205, and so would (0, 1205).
            foods.Add(x * 100 + y, new T2DStaticSprite());

        }
        /// <summary>
        /// Returns true and consumes the food when cell (x, y) holds one; otherwise returns false
        /// with no side effects.
        /// </summary>
        public bool checkFood(int x, int y)
        {
            if (!foods.ContainsKey(x * 100 + y))
            {
                return false;
            }
            T2DStaticSprite food;            
            foods.TryGetValue(x * 100 + y, out food);
            if (food == null)
            {
                return false;
            }
            foods.Remove(x * 100 + y);
            Globals.Globals.CurrentScore += 10;

            SoundManager.Instance.PlaySound("effects", "navigate_76");


            FoodAndSpecialSprites.Instance.makeFoodInvisible(x,y);

            // The count is taken after removal, and the second threshold is tested first, so below
            // both only SecondElroy is set; with Elroy1DotsLeft 20 and Elroy2DotsLeft 10, 15 left
            // picks Elroy1 and 9 left picks Elroy2.
            if (foods.Count < ghosts.ghostComponent.getDefinition().Elroy2DotsLeft)
            {
                Globals.Globals.SecondElroy = true;
                MusicManager.Instance.MusicChoice = MusicManager.Elroy2;
            }
            else if (foods.Count < ghosts.ghostComponent.getDefinition().Elroy1DotsLeft)
            {
                Globals.Globals.FirstElroy = true;
                MusicManager.Instance.MusicChoice = MusicManager.Elroy1;
            }
            // Eating the last food while specials remain does not end the level; the level ends
            // only when both dictionaries are empty.
            if (foods.Count == 0 && specials.Count == 0)
            {
                beatLevel();
            }
            return true;
        }
        /// <summary>
        /// Clones the object registered as specialTemplate, places the clone and registers it, so
        /// the template must already be in the object database; a repeated cell makes Add throw.
        /// </summary>
        public void addSpecial(int x, int y, Vector2 Position)
        {
            T2DStaticSprite spec = (TorqueObjectDatabase.Instance.FindObject("specialTemplate") as T2DSceneObject).Clone() as T2DStaticSprite;
            spec.Position = Position;
            TorqueObjectDatabase.Instance.Register(spec);
            specials.Add(x * 100 + y, spec);
        }
        /// <summary>
        /// Works like checkFood for specials, but the item is worth 50 points instead of 10 and its
        /// sprite is deleted rather than hidden.
        /// </summary>
        public bool checkSpecial(int x, int y)
        {
            if (!specials.ContainsKey(x * 100 + y))
            {
                return false;
            }
            T2DStaticSprite special;
            specials.TryGetValue(x * 100 + y, out special);
            if (special == null)
            {
                return false;
            }

            special.MarkForDelete = true;
            specials.Remove(x * 100 + y);
            Globals.Globals.CurrentScore += 50;

            // The sound handle is stored only when the current definition grants fright time;
            // otherwise Globals.PowerUp keeps its old value.
            if (ghosts.ghostComponent.getDefinition().FrightTime > 0)
            {
                Globals.Globals.PowerUp = SoundManager.Instance.PlaySound("effects", "specialAte");
            }
            if (foods.Count == 0 && specials.Count == 0)
            {
                beatLevel();
            }
            return true;
        }
        /// <summary>
        /// clearFood runs first, so the collections are already empty when listeners react to
        /// LevelBeat.
        /// </summary>
        public void beatLevel()
        {
            clearFood();
            Globals.Globals.CurrentLevel += 1;
            Globals.Globals.FirstElroy = false;
            Globals.Globals.SecondElroy = false;
            bonusPoints.Instance.reset();
            MusicManager.Instance.MusicChoice = MusicManager.MainMusic;
            EventRouter.Instance.update(LevelBeat);
        }
        #endregion //////////////////////////////////////////////////////////////////////
    }
}
