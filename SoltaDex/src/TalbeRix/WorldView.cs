/*
 * Exposes one shared T2DSceneView via Instance, built lazily and given a new default GUIStyle.
 */
using RenveBex.Torque.GUI;
using RenveBex.Torque.T2D;

namespace TalbeRix
{
    public class WorldView : T2DSceneView
    {
        #region SINGLETON

        public WorldView()
        {

        }

        private static WorldView _instance;
        public static WorldView Instance
        {
            get
            {
                // Only the first read constructs and styles the view.
                if (_instance == null)
                {
                    _instance = new WorldView();
                    GUIStyle gs = new GUIStyle();
                    _instance.Style = gs;
                }



                return _instance;
            }
        }

        #endregion SINGLETON
    }
}
