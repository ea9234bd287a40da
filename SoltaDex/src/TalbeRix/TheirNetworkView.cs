/*
 * Supplies one shared T2DSceneView, created on first access to Instance with a fresh default
 * GUIStyle.
 */
using RenveBex.Torque.GUI;
using RenveBex.Torque.T2D;

namespace TalbeRix
{
    public class TheirNetworkView : T2DSceneView
    {
        #region SINGLETON

        public TheirNetworkView()
        {

        }

        private static TheirNetworkView _instance;
        public static TheirNetworkView Instance
        {
            get
            {
                // Creation happens once; later calls get the stored view.
                if (_instance == null)
                {
                    _instance = new TheirNetworkView();
                    GUIStyle gs = new GUIStyle();
                    _instance.Style = gs;
                }



                return _instance;
            }
        }

        #endregion SINGLETON
    }
}
