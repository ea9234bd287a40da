/*
 * Writes one on-screen text value to its owner's InSceneTextElement on every tick, chosen by
 * OurDataType: current score, top high score, or debug readouts such as ghost timers, level and
 * FPS. The component hooks itself into the tick list when it registers. It also counts ticks to
 * produce a once-per-second frame rate.
 */
using System;
using System.Collections.Generic;
using RenveBex.Torque.T2D;
using RenveBex.Torque.XNA;
using RenveBex.Torque.Core;
using RenveBex.Torque.MathUtil;
using RenveBex.Torque.Util;
using RenveBex.Torque.Sim;
using TalbeRix.GUI;

namespace SoltaDex.map
{
     [TorqueXmlSchemaType]
    public class DataTracker : TorqueComponent, ITickObject
    {
        private DataTracking _ourDataType;
        private InSceneTextElement _inSceneText;

        /// <summary>
        /// Ticks counted since the last FPS sample.
        /// </summary>
        int frames = 0;
        /// <summary>
        /// Tick count from the last full sample, which is what the FPS display shows.
        /// </summary>
        int lastFrameCount = 0;
        /// <summary>
        /// Seconds left until the next FPS sample. It counts down by dt each tick.
        /// </summary>
        float nextFrameCount = 1;

        public DataTracking OurDataType { get { return _ourDataType; } set { _ourDataType = value; } }

        public enum DataTracking
        {
            NextScatter,
            ScatterRemaining,
            SpecialRemaining,
            CurrentScore,
            FrightenedMode,
            CurrentLevel,
            FPS,
            HighScore
        }

        /// <summary>
        /// Every tick rebuilds the text from scratch. Any entry whose condition fails, such as
        /// debug-only entries while DebugMode is off, shows an empty string.
        /// </summary>
        public void ProcessTick(Move move, float dt)
        {
            frames++;
            nextFrameCount -= dt;

            // At 60 ticks of about 0.0167 s, the countdown goes below zero after about 60 ticks.
            // lastFrameCount then becomes roughly 60 and the counter restarts.
            if (nextFrameCount < 0)
            {
                nextFrameCount = 1;
                lastFrameCount = frames;
                frames = 0;
            }

            _inSceneText.Text = "";
            switch (OurDataType)
            {
                case DataTracking.HighScore:
                    // Returning here still leaves the text cleared above, so the high score shows
                    // blank until Stats exists.
                    if (Globals.Globals.Stats == null) return;
                    // Index 0 is shown as the high score, so this relies on HighScores holding its
                    // best entry first.
                    if (Globals.Globals.Stats.HighScores != null && Globals.Globals.Stats.HighScores.Count > 0)
                        _inSceneText.Text = Globals.Globals.Stats.HighScores[0].Score.ToString();
                    break;
                case DataTracking.FPS:
                    if (Globals.Globals.DebugMode)
                        _inSceneText.Text = "FPS: " + lastFrameCount;
                    break;
                case DataTracking.NextScatter:
                    if (Globals.Globals.DebugMode)
                        _inSceneText.Text = roundTimeToString(ghosts.ghostComponent.nextScatter);
                    break;
                case DataTracking.ScatterRemaining:
                    if (Globals.Globals.DebugMode)
                        _inSceneText.Text = roundTimeToString(ghosts.ghostComponent.scatterTime);
                    break;
                case DataTracking.CurrentScore:
                    _inSceneText.Text = Globals.Globals.CurrentScore.ToString();
                    break;

                case DataTracking.FrightenedMode:
                    if (Globals.Globals.DebugMode)
                        _inSceneText.Text = roundTimeToString(ghosts.ghostComponent.FrightTime);
                       
                    break;
                case DataTracking.CurrentLevel:
                    if (Globals.Globals.DebugMode)
                        _inSceneText.Text = "Level: " + Globals.Globals.CurrentLevel;
                    break;
                // Has no readout, so this tracker always shows an empty string.
                case DataTracking.SpecialRemaining:
                    break;
            }
        }

        /// <summary>
        /// Formats seconds as minutes:seconds with the fraction dropped. For 125.7, (int) gives
        /// 125, 125 % 60 gives 5, which is padded to "05", and 125 / 60 gives 2, so the result is
        /// "2:05". Minutes are not padded.
        /// </summary>
        protected string roundTimeToString(float time)
        {
            int rounded = ((int)time) % 60;

            string subResult = rounded.ToString();
            if( rounded < 10 )
                subResult = "0" + subResult;

            return ((int)time / 60) + ":" + subResult;
        }

        public void InterpolateTick(float k) { }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }
        protected override bool _OnRegister(TorqueObject owner)
        {


            // Only scene objects are accepted, because the tracker needs an InSceneTextElement on
            // the same object to write to.
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject)) { return false; }

            (owner as T2DSceneObject).Visible = false;

            // Ticks are registered against the owner, so ProcessTick starts running as soon as
            // registration succeeds.
            RenveBex.Torque.Sim.ProcessList.Instance.AddTickCallback(owner, this);

            // The text element is looked up once and cached. ProcessTick writes to it every tick
            // without a null check, so the owner must carry an InSceneTextElement.
            _inSceneText = owner.As<T2DSceneObject>().Components.FindComponent<InSceneTextElement>();

            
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
