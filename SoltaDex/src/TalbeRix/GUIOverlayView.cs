/*
 * Supplies a single shared T2DSceneView via Instance, created lazily with a new default GUIStyle.
 */
using RenveBex.Torque.GUI;
using RenveBex.Torque.T2D;

namespace TalbeRix
{
    public class GUIOverlayView: T2DSceneView
    {
        #region SINGLETON

        public GUIOverlayView()
        {

        }

        private static GUIOverlayView _instance;
        public static GUIOverlayView Instance
        {
            get
            {
                // Objects made with the public constructor are separate from this shared one and
                // get no style here.
                if (_instance == null)
                {
                    _instance = new GUIOverlayView();
                    GUIStyle gs = new GUIStyle();
                    _instance.Style = gs;
                } 
                
                
                
                return _instance;
            }
        }
        
        #endregion SINGLETON
    }
}
