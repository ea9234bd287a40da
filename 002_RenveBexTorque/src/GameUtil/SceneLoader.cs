using RenveBex.Torque.Core;
using RenveBex.Torque.Materials;
using RenveBex.Torque.RenderManager;
using RenveBex.Torque.SceneGraph;
using Microsoft.Xna.Framework.Graphics;

namespace RenveBex.Torque.GameUtil
{
    public class SceneLoader
    {
        public void set_OnSceneLoaded(RenderInstance extBinReference, RenderMaterial material, MaterialInstanceData materialData, SceneRenderState renderState, GraphicsDevice device)
        {
            _onSceneLoaded = extBinReference;
        }

        private RenderInstance _onSceneLoaded;
    }
}
