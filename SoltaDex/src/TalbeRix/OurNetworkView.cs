/*
 * Offers a single shared T2DSceneView, built when Instance is first read and given a default
 * GUIStyle.
 */
using RenveBex.Torque.GUI;
using RenveBex.Torque.T2D;

namespace TalbeRix
{
    public class OurNetworkView : T2DSceneView
    {
        #region SINGLETON

        public OurNetworkView()
        {

        }

        private static OurNetworkView _instance;
        public static OurNetworkView Instance
        {
            get
            {
                // Runs once; afterwards Instance always returns the same object.
                if (_instance == null)
                {
                    _instance = new OurNetworkView();
                    GUIStyle gs = new GUIStyle();
                    _instance.Style = gs;
                }



                return _instance;
            }
        }

        #endregion SINGLETON
    }
}
