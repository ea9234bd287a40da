/*
 * Makes the owner drift upward and then remove itself. Registration hides the owner, adds a tick
 * callback and starts a three-second timer. Each tick moves the owner along negative Y and counts
 * the timer down, until the owner is marked for deletion.
 */
namespace Ape.Physics
{
    using System;
    using RenveBex.Torque.Core;
    using RenveBex.Torque.Sim;
    using RenveBex.Torque.T2D;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;

    [TorqueXmlSchemaType]
    public class eatenScoreMover : TorqueComponent, ITickObject
    {
  

        #region Private Variables
        private float destructTime;

        #endregion Private Variables

        #region Interface

        /// <summary>
        /// Moves the owner by (0, -2) units per second of tick time, so a 0.5-second tick moves it
        /// 1 unit. Once destructTime drops below zero the owner is marked for deletion, but the
        /// position step still runs in that same tick.
        /// </summary>
        public void ProcessTick(Move move, float dt)
        {
            destructTime -= dt;
            if (destructTime < 0)
                Owner.MarkForDelete = true;

            (this.Owner as T2DSceneObject).Position +=
                dt * new Vector2(0, -2);
        }

        public void InterpolateTick(float k)
        {
        }
        #endregion
        #region ItemStuff
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }
        #endregion
        #region event handlers

        protected override bool _OnRegister(TorqueObject owner)
        {
            // Add ourselves to the update list
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
            {
                return false;
            }

            (owner as T2DSceneObject).Visible = false;

            ProcessList.Instance.AddTickCallback(owner, this);
            // The timer starts at 3 seconds on registration, so the owner lives for about three
            // seconds of ticks.
            destructTime = 3;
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
        #endregion
    }
}
