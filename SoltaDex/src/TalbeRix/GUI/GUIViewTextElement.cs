/*
 * Draws a text label on screen that follows its owner scene object, while the owner itself stays
 * hidden. onRegCode creates the GUIText, styles it and places it in a view. Each tick re-places
 * the label when the owner moves, detaches it while it lies outside the canvas, and copies Text
 * into it when the text has changed. setStyle picks the font from the owner's screen size and a
 * sample string.
 */
using System;
using System.Collections.Generic;

using RenveBex.Torque.Core;
using RenveBex.Torque.Sim;
using RenveBex.Torque.T2D;
using RenveBex.Torque.GUI;
using RenveBex.Torque.Platform;
using RenveBex.Torque.MathUtil;

using SoltaDex.Globals;
using TalbeRix.Utils;

using Microsoft.Xna.Framework;
using System.Xml.Serialization;

namespace TalbeRix.GUI
{
    [TorqueXmlSchemaType]
    public class GUIViewTextElement : TorqueComponent, ITickObject
    {
        /// <summary>
        /// These names serve as sample strings for choosing the font. None means the actual Text is
        /// used instead.
        /// </summary>
        public enum LongestTextSample
        {
            TheQuickBrownFoxJumpedOverTheRail,
            TheQuickBrownFoxJumpedOverThe,
            TheQuickBrownFoxJumpedOver,
            TheQuickBrownFoxJumped,
            TheQuickBrownFox,
            TheQuickFox,
            TheQuick,
            The,
            None
        }

        GUIText _guiText;
        string _text = "";
        LongestTextSample _ourSample;
        TextAlignment _justify;
        protected RenveBex.Torque.T2D.T2DSceneView _currentView;

        /// <summary>
        /// The last position applied to the label. Ticks re-place it only when the owner's position
        /// differs from this.
        /// </summary>
        Vector2 lastPosition = Vector2.Zero;
        Color _textColor = Color.Black;

        GUITextStyle textStyle = new GUITextStyle();

        public T2DSceneObject SceneObject { get { return Owner as T2DSceneObject; } }

        public string Text { get { return _text; } set { _text = value; } }
        public TextAlignment OurJustify { get { return _justify; } set { _justify = value; } }
        public LongestTextSample OurSample { get { return _ourSample; } set { _ourSample = value; } }
        /// <summary>
        /// Reading returns the first text color, but setting it rebuilds the whole style, font
        /// included.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute]
        public Color TextColor { get { return this.textStyle.TextColor[CustomColor.ColorBase]; } set { setStyle(value); } }
        /// <summary>
        /// Write-only. If it is still unset at registration, the overlay view is used.
        /// </summary>
        public RenveBex.Torque.T2D.T2DSceneView currentView { set { _currentView = value; } }

        public virtual void ProcessTick(RenveBex.Torque.Sim.Move move, float dt)
        {
            if (SceneObject.Position != lastPosition)
            {
                setPosition(SceneObject.Position);

                // Off-canvas check: with a canvas width of 1280, a label at x 1200 with width 100
                // reaches 1300, so it is moved into an empty folder and not drawn. Once it is back
                // inside, it rejoins the view.
                if ((_guiText.Position.X + _guiText.Size.X > GUICanvas.Instance.Area.X) ||
                    (_guiText.Position.X < 0) ||
                    (_guiText.Position.Y < 0) ||
                    (_guiText.Position.Y + _guiText.Size.Y > GUICanvas.Instance.Area.Y))
                {
                    _guiText.Folder = new RenveBex.Torque.Core.TorqueFolder();
                    //If the object is out of view, then no sense in drawing it.
                }
                else
                {
                    _guiText.Folder = _currentView;
                    _currentView.PushObjectToBack(_guiText);
                }
            }
            // Text changes are picked up here, one tick later, rather than in the setter.
            if (_guiText.Text != _text)
            {
                _guiText.Text = _text;
            }
        }
        public virtual void InterpolateTick(float k)
        {
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);

            GUIViewTextElement t = obj as GUIViewTextElement;

            // Only these three values are copied here. The copy gets its view and color when its
            // own onRegCode runs.
            t.Text = Text;
            t.OurSample = OurSample;
            t.OurJustify = OurJustify;
        }

        public void setPosition(Vector2 vec)
        {
            SceneObject.Position = vec;
            // The label's top-left corner is the owner's center minus half its size. For example,
            // center (10, 10) with size (4, 2) gives (8, 9) before conversion to screen
            // coordinates.
            _guiText.Position = (_currentView.toScreenCoordinates(SceneObject.Position - (SceneObject.Size / 2f)));
            lastPosition = vec;
            _currentView.PushObjectToBack(_guiText);
        }

        public void setSelected(bool selected)
        {
            if (selected)
            {
                // Aquamarine marks the highlighted option. HotPink, which is also the initial
                // color, marks the rest.
                setStyle(Color.Aquamarine);
            }
            else
            {
                setStyle(Color.HotPink);
            }
        }

        public void onRegCode()
        {
            // A label left over from an earlier registration is detached by giving it an empty
            // folder.
            if (_guiText != null)
            {
                _guiText.Folder = new TorqueFolder();
            }
            _guiText = new GUIText();

            SceneObject.Visible = false;
            SceneObject.Layer = 30;
            _guiText = new GUIText();
            setStyle(Color.HotPink);
            _guiText.Style = textStyle;


            if (_currentView == null)
            {
                _currentView = GUIOverlayView.Instance;
            }
            _guiText.Folder = _currentView;
            // Size and position are converted from the owner's world values into the chosen view's
            // screen space.
            _guiText.Size = _currentView.toScreenSize(SceneObject.Size);
            _guiText.Position = _currentView.toScreenCoordinates(SceneObject.Position - (SceneObject.Size / 2f));
            _guiText.Visible = true;
            _guiText.Text = Text;
            _currentView.PushObjectToBack(_guiText);


            RenveBex.Torque.Sim.ProcessList.Instance.AddTickCallback(SceneObject, this);
        }

        protected void setStyle(Color color)
        {
            // The font name is a fixed path plus whatever FontUtils.getBestFont returns for the
            // owner's screen size and either the sample name or the text itself.
            if (_ourSample == LongestTextSample.None)
            {
                textStyle.FontType = @"ytesContent\font\BankGothic" + FontUtils.getBestFont(WorldView.Instance.toScreenSize(SceneObject.Size), this._text);
            }
            else
            {
                textStyle.FontType = @"ytesContent\font\BankGothic" + FontUtils.getBestFont(WorldView.Instance.toScreenSize(SceneObject.Size), this._ourSample.ToString());
            }
            textStyle.TextColor[CustomColor.ColorBase] = color;
            textStyle.SizeToText = false;
            textStyle.Alignment = this.OurJustify;
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner) ||
                !(owner is T2DSceneObject))
                return false;

            onRegCode();
            return true;
        }
        protected override void _OnUnregister()
        {
            // Detaches the label from its view and removes the owner from the process list so its
            // ticks stop.
            _guiText.Folder = new TorqueFolder();

            if (Owner != null)
                ProcessList.Instance.RemoveObject(Owner);
            base._OnUnregister();
        }
        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }
    }
}
