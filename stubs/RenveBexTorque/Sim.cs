// Stand-in for the engine's tick and state-machine parts (RenveBex.Torque.Sim, RenveBex.Torque.Util):
// the process list that ticks objects, moves scene objects by their velocity and deletes marked
// objects, and the finite state machine the ghosts run on. Written from what the game calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using RenveBex.Torque.Core;
using RenveBex.Torque.T2D;

namespace RenveBex.Torque.Sim
{
    public interface ITickObject
    {
        void ProcessTick(Move move, float dt);
        void InterpolateTick(float k);
    }

    /// <summary>Tick callbacks that stop while the process list is paused.</summary>
    public interface IPauseable { }

    public class Move
    {
        public Vector2[] Sticks = new Vector2[2];
    }

    public class MoveManager
    {
        public Move Move { get; private set; } = new Move();
    }

    public class ProcessList
    {
        static ProcessList _instance;
        public static ProcessList Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new ProcessList();
                return _instance;
            }
        }

        readonly List<KeyValuePair<TorqueObject, ITickObject>> _callbacks = new List<KeyValuePair<TorqueObject, ITickObject>>();
        readonly Dictionary<TorqueObject, MoveManager> _moveManagers = new Dictionary<TorqueObject, MoveManager>();

        public bool IsPaused { get; set; }

        public void AddTickCallback(TorqueObject obj, ITickObject callback)
        {
            var entry = new KeyValuePair<TorqueObject, ITickObject>(obj, callback);
            if (!_callbacks.Contains(entry))
                _callbacks.Add(entry);
        }

        public void AddTickCallback(TorqueObject obj)
        {
            AddTickCallback(obj, (ITickObject)obj);
        }

        public void RemoveObject(TorqueObject obj)
        {
            _callbacks.RemoveAll(e => e.Key == obj);
            _moveManagers.Remove(obj);
        }

        public void SetMoveManager(TorqueObject obj, MoveManager moveManager)
        {
            _moveManagers[obj] = moveManager;
        }

        public void clearMoveManagers()
        {
            _moveManagers.Clear();
        }

        /// <summary>
        /// One tick: the callbacks (pauseable ones only while not paused), then, unless paused,
        /// scene objects move by their velocity and mounted objects follow their mounts; last,
        /// objects marked for delete are unregistered.
        /// </summary>
        public void Tick(float dt)
        {
            foreach (var entry in _callbacks.ToArray())
            {
                if (IsPaused && entry.Value is IPauseable)
                    continue;
                if (!_callbacks.Contains(entry))
                    continue;
                MoveManager moveManager;
                _moveManagers.TryGetValue(entry.Key, out moveManager);
                entry.Value.ProcessTick(moveManager == null ? null : moveManager.Move, dt);
            }

            if (!IsPaused)
            {
                var sceneObjects = TorqueObjectDatabase.Instance.FindObjects<T2DSceneObject>();
                foreach (T2DSceneObject obj in sceneObjects)
                {
                    if (obj.MountedTo == null)
                        obj.Position += obj.Physics.Velocity * dt;
                }
                foreach (T2DSceneObject obj in sceneObjects)
                {
                    if (obj.MountedTo != null)
                        obj.SnapToMount();
                }
            }

            TorqueObjectDatabase.Instance.DeleteMarkedObjects();
        }
    }
}

namespace RenveBex.Torque.Util
{
    public interface IFSMObject
    {
        FSMState CurrentState { get; set; }
        FSMState PreviousState { get; set; }
    }

    public abstract class FSMState
    {
        public string StateName { get; internal set; }

        public virtual void Enter(IFSMObject obj) { }

        /// <summary>Returns the name of the next state, or null to stay.</summary>
        public abstract string Execute(IFSMObject obj);

        public virtual void Exit(IFSMObject obj) { }
    }

    public class MemberSpecificFSMState { }

    public class FSM
    {
        static FSM _instance;
        public static FSM Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new FSM();
                return _instance;
            }
        }

        readonly Dictionary<IFSMObject, Dictionary<string, FSMState>> _states = new Dictionary<IFSMObject, Dictionary<string, FSMState>>();

        public void RegisterState<T>(IFSMObject obj, string name) where T : FSMState, new()
        {
            if (!_states.ContainsKey(obj))
                _states[obj] = new Dictionary<string, FSMState>();
            _states[obj][name] = new T { StateName = name };
        }

        public void SetState(IFSMObject obj, string name)
        {
            FSMState next = _states[obj][name];
            if (obj.CurrentState != null)
                obj.CurrentState.Exit(obj);
            obj.PreviousState = obj.CurrentState;
            obj.CurrentState = next;
            next.Enter(obj);
        }

        public void Execute(IFSMObject obj)
        {
            string next = obj.CurrentState.Execute(obj);
            if (next != null)
                SetState(obj, next);
        }
    }

    public class TorqueUtil
    {
        static readonly Random _random = new Random();

        public static float GetFastRandomFloat(float min, float max)
        {
            return min + (float)_random.NextDouble() * (max - min);
        }
    }
}
