/*
 * Shows a "ready" banner after a new game, a beaten level or a death with lives left. Each trigger
 * sets a 2-second countdown to show the banner and a 5-second countdown to remove it, and
 * ProcessTick drives both. When the first ends, the text and background templates are cloned and
 * registered; when the second ends, both clones are marked for deletion. A pause removes any
 * banner and stops the countdowns until the next trigger. The owner itself stays hidden.
 */
namespace SoltaDex.gui
{
    #region Using Statements
    using System;
    using System.Collections.Generic;
    using RenveBex.Torque.Core;
    using RenveBex.Torque.GameUtil;
    using RenveBex.Torque.MathUtil;
    using RenveBex.Torque.Sim;
    using RenveBex.Torque.T2D;
    using RenveBex.Torque.SceneGraph;
    using RenveBex.Torque.Platform;

    using SoltaDex.Globals;
    #endregion

    [TorqueXmlSchemaType]
    public class ReadyTextComponent : TorqueComponent, ITickObject
    {
        /// <summary>
        /// Event name used to subscribe getReady to the start of a new game.
        /// </summary>
        public const String NewGame = "NewGame";

        #region Fields

        private T2DSceneObject _readyText;
        public T2DSceneObject ReadyText
        {
            get { return _readyText; }
            set { _readyText = value; }
        }

        private T2DSceneObject _readyBackground;
        public T2DSceneObject ReadyBackground
        {
            get { return _readyBackground; }
            set { _readyBackground = value; }
        }

        /// <summary>
        /// Registered clones of the templates; null while no banner is shown.
        /// </summary>
        private T2DSceneObject _readyText_Actual;
        private T2DSceneObject _readyBackground_Actual;

        /// <summary>
        /// Both count down in seconds from the same trigger, so the banner stays up for about 3
        /// seconds.
        /// </summary>
        private float readyRemaining;
        private float deleteRemaining;

        #endregion Fields

        /// <summary>
        /// See ITickObject for details.
        /// </summary>
        public void ProcessTick(Move move, float dt)
        {
            // A negative deleteRemaining, set by a pause or reached when removal finishes, skips
            // all work until getReady or getReadyDied resets it.
            if (deleteRemaining < 0) return;
            if(readyRemaining > 0)
            {
                readyRemaining -= dt;

                if(readyRemaining < 0)
                {
                    // A retrigger while a banner is up replaces the old pair. Example: trigger at
                    // 0 s shows at 2 s; retrigger at 4 s replaces the banner at 6 s and removes it
                    // at 9 s.
                    if (_readyBackground_Actual != null)
                    {
                        _readyText_Actual.MarkForDelete = true;
                        _readyBackground_Actual.MarkForDelete = true;
                    }
                    _readyBackground_Actual = _readyBackground.Clone() as T2DSceneObject;
                    TorqueObjectDatabase.Instance.Register(_readyBackground_Actual);

                    _readyText_Actual = _readyText.Clone() as T2DSceneObject;
                    TorqueObjectDatabase.Instance.Register(_readyText_Actual);
                }
            }
            if (deleteRemaining > 0)
            {
                deleteRemaining -= dt;
                // The null check covers a removal time reached with no banner shown.
                if (deleteRemaining < 0 && _readyBackground_Actual != null)
                {
                    _readyText_Actual.MarkForDelete = true;
                    _readyText_Actual = null;

                    _readyBackground_Actual.MarkForDelete = true;
                    _readyBackground_Actual = null;
                }
            }
        }

        /// <summary>
        /// See ITickObject for details.
        /// </summary>
        public void InterpolateTick(float k)
        {
            //Nothing.
        }

        /// <summary>
        /// Starts a new show-and-remove sequence, restarting any sequence under way.
        /// </summary>
        public void getReady()
        {
            readyRemaining = 2;
            deleteRemaining = 5;
        }

        public void getReadyDied()
        {
            // Shows no banner when LivesRemaining is 1 or less.
            if (Globals.LivesRemaining <= 1) return;

            readyRemaining = 2;
            deleteRemaining = 5;
        }

        /// <summary>
        /// Removes a banner at once. A pending show is dropped too, since ProcessTick then returns
        /// early.
        /// </summary>
        public void gamePaused()
        {
            if (_readyBackground_Actual != null)
            {
                _readyText_Actual.MarkForDelete = true;
                _readyText_Actual = null;

                _readyBackground_Actual.MarkForDelete = true;
                _readyBackground_Actual = null;
            }

            // Halts ProcessTick until the next trigger.
            deleteRemaining = -1;
        }

        #region Copy

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        #endregion

        #region Overridable Component Implementation

        /// <summary>
        /// Called when the component is added to an object.
        /// </summary>
        /// <param name="owner">The object our component is being added to.</param>
        /// <returns>True if successfully registered.</returns>
        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner)
                || !(owner is T2DSceneObject)) return false;

            (owner as T2DSceneObject).Visible = false;
            // getReady handles both a beaten level and a new game; deaths go through the lives
            // check.
            EventRouter.Instance.add("LevelBeat", new EventRouter.eventDelegate(getReady));
            EventRouter.Instance.add("PlayerDied", new EventRouter.eventDelegate(getReadyDied));
            EventRouter.Instance.add(NewGame, new EventRouter.eventDelegate(getReady));
            EventRouter.Instance.add("GamePaused", new EventRouter.eventDelegate(gamePaused));

            ProcessList.Instance.AddTickCallback(owner, this);

            // No dependencies.

            // Success!
            return true;
        }

        /// <summary>
        /// Called when the component is removed from its object.
        /// </summary>
        protected override void _OnUnregister()
        {
            // Nothing to do - derived classes can clean up.
            base._OnUnregister();
        }

        /// <summary>
        /// Called when a component registers its interfaces so we can ourselves register our non-virtual
        /// interfaces.
        /// </summary>
        /// <param name="owner">The owner.</param>
        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }

        #endregion Component dependencies

    }
}
