/*
 * Holds one shared T2DSceneView, created on first read of Instance and given a new default
 * GUIStyle.
 */
using RenveBex.Torque.GUI;
using RenveBex.Torque.T2D;

namespace TalbeRix
{
    public class MenuView : T2DSceneView
    {
        #region SINGLETON

        public MenuView()
        {

        }

        private static MenuView _instance;
        public static MenuView Instance
        {
            get
            {
                // Later reads skip this block and reuse the stored view.
                if (_instance == null)
                {
                    _instance = new MenuView();
                    GUIStyle gs = new GUIStyle();
                    _instance.Style = gs;
                }



                return _instance;
            }
        }

        #endregion SINGLETON
    }
}
