// Stand-in for the engine's game host (RenveBex.Torque.GameUtil, .XNA, .Storage): the MonoGame game
// loop, events, XACT sound groups and the storage device. The loop reads input, ticks the process
// list and updates the audio engine each frame; drawing only clears the screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using RenveBex.Torque.GUI;
using RenveBex.Torque.Sim;
using RenveBex.Torque.XNA;

namespace RenveBex.Torque.GameUtil
{
    public class EventRouter
    {
        public delegate void eventDelegate();

        static EventRouter _instance;
        public static EventRouter Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new EventRouter();
                return _instance;
            }
        }

        readonly Dictionary<string, List<eventDelegate>> _handlers = new Dictionary<string, List<eventDelegate>>();

        public void add(string name, eventDelegate handler)
        {
            if (!_handlers.ContainsKey(name))
                _handlers[name] = new List<eventDelegate>();
            _handlers[name].Add(handler);
        }

        /// <summary>Raises the event: calls each handler added under that name.</summary>
        public void update(string name)
        {
            List<eventDelegate> handlers;
            if (_handlers.TryGetValue(name, out handlers))
                foreach (eventDelegate handler in handlers.ToArray())
                    handler();
        }
    }

    /// <summary>Sound groups: a wave bank and its sound bank in the engine's XACT audio engine.</summary>
    public class SoundManager
    {
        static SoundManager _instance;
        public static SoundManager Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new SoundManager();
                return _instance;
            }
        }

        readonly Dictionary<string, SoundBank> _groups = new Dictionary<string, SoundBank>();
        readonly List<WaveBank> _waveBanks = new List<WaveBank>();

        public void RegisterSoundGroup(string name, string waveBankFile, string soundBankFile)
        {
            AudioEngine engine = TorqueEngineComponent.Instance.SFXDevice;
            _waveBanks.Add(new WaveBank(engine, waveBankFile));
            _groups[name] = new SoundBank(engine, soundBankFile);
        }

        /// <summary>Plays the group's cue and returns it; null when the group is not registered.</summary>
        public Cue PlaySound(string group, string cue)
        {
            SoundBank bank;
            lock (_groups)
            {
                if (!_groups.TryGetValue(group, out bank))
                    return null;
                Cue playing = bank.GetCue(cue);
                playing.Play();
                return playing;
            }
        }
    }

    public class TorqueGame : Game
    {
        readonly GraphicsDeviceManager _graphics;

        public SceneLoader SceneLoader { get; } = new SceneLoader();

        public TorqueGame()
        {
            _graphics = new GraphicsDeviceManager(this);
            _graphics.PreferredBackBufferWidth = 1280;
            _graphics.PreferredBackBufferHeight = 720;
            Content.RootDirectory = "";
        }

        protected override void Initialize()
        {
            TorqueEngineComponent.Instance = new TorqueEngineComponent(
                new AudioEngine(@"ytesContent\sound\sound.xgs"), Content);
            base.Initialize();
            GUICanvas.Instance.Area = new Vector2(GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height);
        }

        protected override void Update(GameTime gameTime)
        {
            InputManager.Instance.Update();
            ProcessList.Instance.Tick((float)gameTime.ElapsedGameTime.TotalSeconds);
            TorqueEngineComponent.Instance.SFXDevice.Update();
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);
            base.Draw(gameTime);
        }
    }
}

namespace RenveBex.Torque.XNA
{
    /// <summary>The engine's devices: the XACT audio engine and the game's content manager.</summary>
    public class TorqueEngineComponent
    {
        public static TorqueEngineComponent Instance { get; internal set; }

        public TorqueEngineComponent(AudioEngine sfxDevice, ContentManager contentManager)
        {
            SFXDevice = sfxDevice;
            ContentManager = contentManager;
        }

        public AudioEngine SFXDevice { get; private set; }
        public ContentManager ContentManager { get; private set; }
    }
}

namespace RenveBex.Torque.Storage
{
    using RenveBex.Torque.GameUtil;

    /// <summary>
    /// The storage device: a folder under the setting SOLTADEX_STORAGE (by default the user's local
    /// data folder) named after the storage name. Choosing it makes storage valid and raises
    /// "DeviceNameSet"; a folder that can't be made leaves storage as it was, as a declined device.
    /// </summary>
    public class StorageManager
    {
        static StorageManager _instance;
        public static StorageManager Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new StorageManager();
                return _instance;
            }
        }

        string _folder;

        public bool StorageIsValid { get { return _folder != null; } }

        public void SetStorageName(string name)
        {
            string root = Environment.GetEnvironmentVariable("SOLTADEX_STORAGE");
            if (string.IsNullOrEmpty(root))
                root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
            try
            {
                _folder = Directory.CreateDirectory(Path.Combine(root, name)).FullName;
            }
            catch (IOException)
            {
                return;
            }
            EventRouter.Instance.update("DeviceNameSet");
        }

        /// <summary>The object read as XML from the file, or null when storage or the file is missing.</summary>
        public object ReadData(Type type, string fileName)
        {
            if (!StorageIsValid || !File.Exists(Path.Combine(_folder, fileName)))
                return null;
            using (FileStream stream = File.OpenRead(Path.Combine(_folder, fileName)))
                return new XmlSerializer(type).Deserialize(stream);
        }

        public void SaveData(object data, string fileName)
        {
            using (FileStream stream = File.Create(Path.Combine(_folder, fileName)))
                new XmlSerializer(data.GetType()).Serialize(stream, data);
        }
    }
}
