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

        /// <summary>
        /// Loads a scene file. No scene reader ships with this build, so a missing file throws
        /// FileNotFoundException and a present one NotSupportedException.
        /// </summary>
        public void Load(string path)
        {
            string file = path.Replace('\\', System.IO.Path.DirectorySeparatorChar);
            if (!System.IO.File.Exists(file))
                throw new System.IO.FileNotFoundException("Scene not found", file);
            throw new System.NotSupportedException("Scene files are not read by this build: " + file);
        }

        private RenderInstance _onSceneLoaded;
    }
}
