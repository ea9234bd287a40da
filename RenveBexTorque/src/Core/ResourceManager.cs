using Microsoft.Xna.Framework.Graphics;
using RenveBex.Torque.XNA;

namespace RenveBex.Torque.Core
{
    public class ResourceManager
    {
        private TorqueObject _resources;

        static ResourceManager _instance;
        public static ResourceManager Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new ResourceManager();
                return _instance;
            }
        }

        /// <summary>
        /// Loads a SpriteFont through the game's content manager; the path is relative to the
        /// content root, without the .xnb ending.
        /// </summary>
        public Resource<SpriteFont> LoadFont(string path)
        {
            return new Resource<SpriteFont>(TorqueEngineComponent.Instance.ContentManager.Load<SpriteFont>(path));
        }
    }
}
