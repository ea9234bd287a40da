/*
 * Offers one shared T2DSceneView through Instance, built on first access with a fresh default
 * GUIStyle.
 */
using RenveBex.Torque.GUI;
using RenveBex.Torque.T2D;

namespace TalbeRix
{
    public class CampaignView: T2DSceneView
    {
        #region SINGLETON

        public CampaignView()
        {

        }

        private static CampaignView _instance;
        public static CampaignView Instance
        {
            get
            {
                // Only the first read creates and styles the view; later reads return that object.
                if (_instance == null)
                {
                    _instance = new CampaignView();
                    GUIStyle gs = new GUIStyle();
                    _instance.Style = gs;
                } 
                
                
                
                return _instance;
            }
        }
        
        #endregion SINGLETON
    }
}
