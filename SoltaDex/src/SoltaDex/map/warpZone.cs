/*
 * Records where the left and right warp points sit at the maze edges. Each instance flagged
 * WarpZoneLeft or WarpZoneRight copies its owner's position into a shared static field when it
 * registers, and the static getters expose those positions. Because the fields are static, the
 * last registered instance with a given flag decides the value. Until one registers, the position
 * is the default Vector2 of (0, 0). The owner is hidden and given a tick callback, but its tick
 * does nothing.
 */
namespace SoltaDex.map
{
    using System;
    using RenveBex.Torque.Core;
    using RenveBex.Torque.Sim;
    using RenveBex.Torque.T2D;
    using RenveBex.Torque.GameUtil;
    using RenveBex.Torque.Materials;
    using RenveBex.Torque.Util;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using SoltaDex.Globals;
    using Ape.Physics;

    [TorqueXmlSchemaType]
    public class warpZone : TorqueComponent, ITickObject
    {
        private bool _warpZoneLeft;
        private bool _warpZoneRight;
        /// <summary>
        /// Shared by all instances and written only in _OnRegister.
        /// </summary>
        private static Vector2 _warpZoneLeftPosition;
        private static Vector2 _warpZoneRightPosition;

        public bool WarpZoneLeft
        {
            get { return _warpZoneLeft; }
            set { _warpZoneLeft = value; }
        }

        public bool WarpZoneRight
        {
            get { return _warpZoneRight; }
            set { _warpZoneRight = value; }
        }

        public static Vector2 WarpZoneLeftPosition
        {
            get { return _warpZoneLeftPosition; }
        }

        public static Vector2 WarpZoneRightPosition
        {
            get { return _warpZoneRightPosition; }
        }

        public void ProcessTick(Move move, float dt)
        {
           
        }

        public void InterpolateTick(float k)
        {
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            // Add ourselves to the update list
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
            {
                return false;
            }

            (owner as T2DSceneObject).Visible = false;

            ProcessList.Instance.AddTickCallback(owner, this);

            // The flags are read only here, so they must be set before registration runs. An
            // instance with both flags set writes the same position to both fields.
            if (_warpZoneLeft)
            {
                _warpZoneLeftPosition = (owner as T2DSceneObject).Position;
            }

            if (_warpZoneRight)
            {
                _warpZoneRightPosition = (owner as T2DSceneObject).Position;
            }

            return true;
        }

        protected override void _OnUnregister()
        {
            base._OnUnregister();
        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }
    }
}
