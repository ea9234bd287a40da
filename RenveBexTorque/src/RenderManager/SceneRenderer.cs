#if XBOX
using RenveBex.Torque.XNA;
#else
using PlatformExtensions;
#endif

namespace RenveBex.Torque.RenderManager
{
    public class SceneRenderer
    {
        /// <summary>
        /// This is just a big structure filled with all the settings that the main game wants the scene to use.
        /// </summary>
        static private SceneRenderState _sceneRenderer = null;
    }
}
