/*
 * Shows the player's remaining lives as on-screen icons. Each LifeComponent adds itself to the
 * shared List when it registers. setLives then compares how many icons are visible with
 * Globals.Globals.LivesRemaining and hides or shows icons to match. The singleton Instance is
 * created on first use, so components and callers always share one List.
 */
using System.Collections.Generic;
using RenveBex.Torque.T2D;
using RenveBex.Torque.XNA;
using RenveBex.Torque.Core;
using RenveBex.Torque.MathUtil;
using RenveBex.Torque.Util;

namespace SoltaDex.player
{
    public class LifeManager
    {
        /// <summary>
        /// Filled only by LifeComponent registration, in registration order. removeLife reads
        /// List[0] as its starting candidate.
        /// </summary>
        public List<LifeComponent> List = new List<LifeComponent>();
        private static LifeManager _instance;

        public int livesRemaining = 5;

        public LifeManager(){}

        public static LifeManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LifeManager();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Hides at most one icon per call, so a drop of two lives needs two calls to catch up.
        /// When fewer icons are visible than LivesRemaining, icons come back only if LivesRemaining
        /// is exactly 5, and then all of them reappear at once.
        /// </summary>
        public void setLives()
        {
            int curLivesRemaining = 0;
            foreach (LifeComponent life in List)
            {
                if (life.SceneObject.Visible)
                {
                    curLivesRemaining++;
                }
            }

            if (curLivesRemaining == Globals.Globals.LivesRemaining)
            {
                return;
            }
            else if (curLivesRemaining > Globals.Globals.LivesRemaining)
            {
                removeLife();
                return;
            }
            else if (Globals.Globals.LivesRemaining == 5)
            {
                addLife();
            }
        }

        protected void addLife()
        {
            foreach (LifeComponent life in List)
            {
                life.SceneObject.Visible = true;
            }
        }
        protected void removeLife()
        {
            // Picks the rightmost visible icon. A hidden candidate is replaced by the next visible
            // one. For visible icons at X = 0, 10 and 20, the result is the icon at 20.
            T2DSceneObject toBeRemoved = List[0].SceneObject;
            for (int i = 1; i < List.Count; i++)
            {
                if ((!toBeRemoved.Visible || List[i].SceneObject.Position.X > toBeRemoved.Position.X)
                    && List[i].SceneObject.Visible)
                {
                    toBeRemoved = List[i].SceneObject;
                }
            }
            toBeRemoved.Visible = false;
        }
    }
}
