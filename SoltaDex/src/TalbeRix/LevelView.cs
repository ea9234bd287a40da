/*
 * Exposes a single T2DSceneView through Instance, constructed on first use with a fresh default
 * GUIStyle.
 */
using RenveBex.Torque.GUI;
using RenveBex.Torque.T2D;

namespace TalbeRix
{
    public class LevelView : T2DSceneView
    {
        #region SINGLETON

        public LevelView()
        {

        }

        private static LevelView _instance;
        public static LevelView Instance
        {
            get
            {
                // Only the first access builds and styles the view.
                if (_instance == null)
                {
                    _instance = new LevelView();
                    GUIStyle gs = new GUIStyle();
                    _instance.Style = gs;
                }



                return _instance;
            }
        }

        #endregion SINGLETON
    }
}
