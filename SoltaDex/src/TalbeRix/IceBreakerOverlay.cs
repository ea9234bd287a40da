/*
 * Provides one shared T2DSceneView through Instance, created lazily with a new default GUIStyle.
 */
using RenveBex.Torque.GUI;
using RenveBex.Torque.T2D;

namespace TalbeRix
{
    public class IceBreakerOverlay : T2DSceneView
    {
        #region SINGLETON

        public IceBreakerOverlay()
        {

        }

        /// <summary>
        /// Protected, so a derived class can assign the shared instance before Instance is first
        /// read.
        /// </summary>
        protected static IceBreakerOverlay _instance;
        public static IceBreakerOverlay Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new IceBreakerOverlay();
                    GUIStyle gs = new GUIStyle();
                    _instance.Style = gs;
                }



                return _instance;
            }
        }

        /// <summary>
        /// Empty and not called within this class.
        /// </summary>
        protected void init() 
        { 
            
        }

        #endregion SINGLETON
    }
}
