/*
 * Gives access to one shared T2DSceneView, created the first time Instance is read and given a new
 * default GUIStyle.
 */
using RenveBex.Torque.GUI;
using RenveBex.Torque.T2D;

namespace TalbeRix
{
    public class GhostBackgroundView: T2DSceneView
    {
        #region SINGLETON

        public GhostBackgroundView()
        {

        }

        private static GhostBackgroundView _instance;
        public static GhostBackgroundView Instance
        {
            get
            {
                // Creation and styling run once; every later call returns the stored view.
                if (_instance == null)
                {
                    _instance = new GhostBackgroundView();
                    GUIStyle gs = new GUIStyle();
                    _instance.Style = gs;
                } 
                
                
                
                return _instance;
            }
        }
        
        #endregion SINGLETON
    }
}
