// Stand-in for the engine's input (RenveBex.Torque.Sim input maps, RenveBex.Torque.Platform devices):
// a keyboard and four gamepads, each fed MonoGame's KeyboardState/GamePadState once a frame. Presses
// and releases call the commands of the most recently pushed input map; axes and held digital moves
// set its move manager's sticks (up is +Y).
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using RenveBex.Torque.Platform;

namespace RenveBex.Torque.Sim
{
    public enum MoveMapTypes
    {
        source_xy_normal = 0,
        pointrotrel = 1,
        StickAnalogHorizontal = 6,
        StickDigitalLeft = 7,
        StickDigitalRight = 8,
        StickAnalogVertical = 9,
        StickDigitalDown = 10,
        StickDigitalUp = 11
    }

    public class InputMap
    {
        public delegate void CommandDelegate();

        internal class Binding
        {
            public int Device;
            public int Id;
            public MoveMapTypes Type;
            public int Stick;
            public CommandDelegate Press;
            public CommandDelegate Release;
        }

        internal List<Binding> Moves = new List<Binding>();
        internal List<Binding> Commands = new List<Binding>();

        public MoveManager MoveManager { get; set; }

        public void BindMove(int device, int id, MoveMapTypes type, int stick)
        {
            // A move bound again with the same device, id, type and stick counts once.
            if (device >= 0 && !Moves.Exists(b => b.Device == device && b.Id == id && b.Type == type && b.Stick == stick))
                Moves.Add(new Binding { Device = device, Id = id, Type = type, Stick = stick });
        }

        public void BindCommand(int device, int id, CommandDelegate press, CommandDelegate release)
        {
            if (device >= 0)
                Commands.Add(new Binding { Device = device, Id = id, Press = press, Release = release });
        }

        public InputMap CloneInputMap()
        {
            return new InputMap { MoveManager = MoveManager, Moves = new List<Binding>(Moves), Commands = new List<Binding>(Commands) };
        }

        internal void UpdateMove(IList<InputDevice> devices)
        {
            if (MoveManager == null)
                return;
            foreach (int stick in Moves.Select(b => b.Stick).Distinct())
            {
                Vector2 value = Vector2.Zero;
                // pointrotrel turns a pointer's rotation, which nothing here reads; it sets no stick.
                foreach (Binding b in Moves.Where(m => m.Stick == stick && m.Type != MoveMapTypes.pointrotrel))
                {
                    InputDevice device = devices[b.Device];
                    switch (b.Type)
                    {
                        case MoveMapTypes.source_xy_normal: value += device.Stick(b.Id); break;
                        case MoveMapTypes.StickAnalogHorizontal: value.X += device.Axis(b.Id); break;
                        case MoveMapTypes.StickAnalogVertical: value.Y += device.Axis(b.Id); break;
                        case MoveMapTypes.StickDigitalLeft: if (device.IsDown(b.Id)) value.X -= 1; break;
                        case MoveMapTypes.StickDigitalRight: if (device.IsDown(b.Id)) value.X += 1; break;
                        case MoveMapTypes.StickDigitalDown: if (device.IsDown(b.Id)) value.Y -= 1; break;
                        case MoveMapTypes.StickDigitalUp: if (device.IsDown(b.Id)) value.Y += 1; break;
                    }
                }
                MoveManager.Move.Sticks[stick] = Vector2.Clamp(value, -Vector2.One, Vector2.One);
            }
        }
    }

    public class InputManager
    {
        static InputManager _instance;
        public static InputManager Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new InputManager();
                return _instance;
            }
        }

        readonly List<InputDevice> _devices = new List<InputDevice>();
        readonly List<InputMap> _maps = new List<InputMap>();

        public InputManager()
        {
            _devices.Add(new XKeyboardDevice { Name = "keyboard" });
            for (int i = 0; i < 4; i++)
                _devices.Add(new XGamePadDevice { Name = "gamepad" + i });
        }

        public int FindDevice(string name)
        {
            return _devices.FindIndex(d => d.Name == name);
        }

        public InputDevice GetDevice(int index)
        {
            return index >= 0 && index < _devices.Count ? _devices[index] : null;
        }

        public void PushInputMap(InputMap map)
        {
            _maps.Add(map);
        }

        /// <summary>Feeds this frame's keyboard and gamepad states to the devices; the game loop calls it.</summary>
        public void Update()
        {
            ((XKeyboardDevice)_devices[0]).Update(Keyboard.GetState());
            for (int i = 0; i < 4; i++)
                ((XGamePadDevice)_devices[i + 1]).Update(GamePad.GetState((PlayerIndex)i));
        }

        internal void Process(InputDevice device)
        {
            InputMap map = _maps.LastOrDefault();
            if (map == null)
                return;
            int index = _devices.IndexOf(device);
            foreach (InputMap.Binding b in map.Commands.Where(c => c.Device == index).ToList())
            {
                bool was = device.WasDown(b.Id), now = device.IsDown(b.Id);
                if (!was && now && b.Press != null)
                    b.Press();
                else if (was && !now && b.Release != null)
                    b.Release();
            }
            map.UpdateMove(_devices);
        }
    }
}

namespace RenveBex.Torque.Platform
{
    public abstract class InputDevice
    {
        public string Name { get; internal set; }
        internal abstract bool IsDown(int id);
        internal abstract bool WasDown(int id);
        internal virtual float Axis(int id) { return 0f; }
        internal virtual Vector2 Stick(int id) { return Vector2.Zero; }
    }

    /// <summary>Keyboard ids are Keys values.</summary>
    public class XKeyboardDevice : InputDevice
    {
        KeyboardState _previous, _current;

        public void Update(KeyboardState state)
        {
            _previous = _current;
            _current = state;
            Sim.InputManager.Instance.Process(this);
        }

        internal override bool IsDown(int id) { return _current.IsKeyDown((Keys)id); }
        internal override bool WasDown(int id) { return _previous.IsKeyDown((Keys)id); }
    }

    public class XGamePadDevice : InputDevice
    {
        /// <summary>The gamepad's inputs, numbered as the game's input maps bind them.</summary>
        public enum GamePadObjects
        {
            Up = 1,
            Down = 2,
            Left = 4,
            Right = 8,
            Start = 16,
            Back = 32,
            LeftShoulder = 256,
            RightShoulder = 512,
            A = 1024,
            BigButton = 2048,
            B = 8192,
            LeftThumbX = 16384,
            LeftThumbY = 32768,
            X = 65536,
            Y = 131072,
            LeftStick = 262144,
            RightStick = 524288
        }

        GamePadState _previous, _current;

        public void Update(GamePadState state)
        {
            _previous = _current;
            _current = state;
            Sim.InputManager.Instance.Process(this);
        }

        internal override bool IsDown(int id) { return Pressed(_current, id); }
        internal override bool WasDown(int id) { return Pressed(_previous, id); }

        internal override float Axis(int id)
        {
            switch ((GamePadObjects)id)
            {
                case GamePadObjects.LeftThumbX: return _current.ThumbSticks.Left.X;
                case GamePadObjects.LeftThumbY: return _current.ThumbSticks.Left.Y;
                default: return 0f;
            }
        }

        internal override Vector2 Stick(int id)
        {
            switch ((GamePadObjects)id)
            {
                case GamePadObjects.LeftStick: return _current.ThumbSticks.Left;
                case GamePadObjects.RightStick: return _current.ThumbSticks.Right;
                default: return Vector2.Zero;
            }
        }

        static readonly Dictionary<GamePadObjects, Buttons> ButtonOf = new Dictionary<GamePadObjects, Buttons>
        {
            { GamePadObjects.Up, Buttons.DPadUp }, { GamePadObjects.Down, Buttons.DPadDown },
            { GamePadObjects.Left, Buttons.DPadLeft }, { GamePadObjects.Right, Buttons.DPadRight },
            { GamePadObjects.Start, Buttons.Start }, { GamePadObjects.Back, Buttons.Back },
            { GamePadObjects.LeftShoulder, Buttons.LeftShoulder }, { GamePadObjects.RightShoulder, Buttons.RightShoulder },
            { GamePadObjects.A, Buttons.A }, { GamePadObjects.BigButton, Buttons.BigButton },
            { GamePadObjects.B, Buttons.B }, { GamePadObjects.X, Buttons.X }, { GamePadObjects.Y, Buttons.Y }
        };

        static bool Pressed(GamePadState state, int id)
        {
            Buttons button;
            return ButtonOf.TryGetValue((GamePadObjects)id, out button) && state.IsButtonDown(button);
        }
    }

    /// <summary>The gamepads that players have taken up.</summary>
    public class GuideGameManager
    {
        static GuideGameManager _instance;
        public static GuideGameManager Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new GuideGameManager();
                return _instance;
            }
        }

        public List<XGamePadDevice> GamePads { get; } = new List<XGamePadDevice>();

        public void addGamePad(XGamePadDevice device)
        {
            GamePads.Add(device);
        }
    }
}

namespace RenveBex.Torque.XNA
{
    using RenveBex.Torque.Platform;

    /// <summary>Gamepad inputs as the menu's input map binds them; the same numbers as XGamePadDevice.</summary>
    public class GamePadInput
    {
        public const int LeftStick = (int)XGamePadDevice.GamePadObjects.LeftStick;
        public const int RightStick = (int)XGamePadDevice.GamePadObjects.RightStick;
        public const int ButtonA = (int)XGamePadDevice.GamePadObjects.A;
        public const int ButtonB = (int)XGamePadDevice.GamePadObjects.B;
        public const int ButtonX = (int)XGamePadDevice.GamePadObjects.X;
        public const int ButtonBack = (int)XGamePadDevice.GamePadObjects.Back;
        public const int ButtonStart = (int)XGamePadDevice.GamePadObjects.Start;
        public const int ButtonRB = (int)XGamePadDevice.GamePadObjects.RightShoulder;
        public const int ButtonLB = (int)XGamePadDevice.GamePadObjects.LeftShoulder;
        public const int ButtonDpadLeft = (int)XGamePadDevice.GamePadObjects.Left;
        public const int ButtonDpadRight = (int)XGamePadDevice.GamePadObjects.Right;
        public const int ButtonDpadUp = (int)XGamePadDevice.GamePadObjects.Up;
        public const int ButtonDpadDown = (int)XGamePadDevice.GamePadObjects.Down;
    }
}
