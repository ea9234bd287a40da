/*
 * Provides one shared GUIControl rather than a scene view, created lazily through Instance with a
 * new default GUIStyle.
 */
using RenveBex.Torque.GUI;

namespace TalbeRix
{
    public class SuperView: GUIControl
    {
        #region SINGLETON

        public SuperView()
        {

        }

        private static SuperView _instance;
        public static SuperView Instance
        {
            get
            {
                // The style is assigned only here, on first creation.
                if (_instance == null)
                {
                    _instance = new SuperView();
                    GUIStyle gs = new GUIStyle();
                    _instance.Style = gs;
                } 
                
                
                
                return _instance;
            }
        }
        
        #endregion SINGLETON
    }
}
