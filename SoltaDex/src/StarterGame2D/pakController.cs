/*
 * Drives the player-controlled sprite on a tile maze: each tick it reads the stick from a Move,
 * steers along grid rows and columns, eats food on entering a new tile and sets the speed for the
 * current mode. ProcessTick runs in a fixed order: the pause check, the dead and wait countdowns,
 * food checks on a tile change, then tryMoveX and tryMoveY with the dominant stick axis first,
 * then rotation and animation, and finally normalSpeed to rescale the velocity. kill, beatLevel
 * and AteGhost start timed states that ProcessTick counts down. _OnRegister records the start
 * position and subscribes beatLevel to the LevelBeat event, and resetControls builds the gamepad
 * and keyboard bindings.
 */
using System;
using System.Diagnostics;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using RenveBex.Torque.T2D;
using RenveBex.Torque.Core;
using RenveBex.Torque.Sim;
using RenveBex.Torque.GameUtil;
using RenveBex.Torque.MathUtil;
using RenveBex.Torque.XNA;
using RenveBex.Torque.Platform;
using SoltaDex.Globals;
using SoltaDex.map;
using SoltaDex.ghosts;
using Microsoft.Xna.Framework.GamerServices;


namespace StarterGame2D
{
    [TorqueXmlSchemaDependency(Type=typeof(T2DPhysicsComponent))]
    [TorqueXmlSchemaType]
    public class pakController : TorqueComponent, ITickObject
    {
        private Vector2 TargetTile = Vector2.Zero;
        private Vector2 direction = Vector2.Zero;
        /// <summary>
        /// Position at registration; kill and beatLevel send the sprite back here.
        /// </summary>
        private Vector2 origin = Vector2.Zero;
        [XmlIgnore]
        public bool dead = false;
        [XmlIgnore]
        public bool playerWaiting = false;
        /// <summary>
        /// Set to the most recently registered instance in _OnRegister.
        /// </summary>
        public static pakController Instance;
        private T2DSceneObject _sceneObject;
        private int _playerNumber = 0;
        [XmlIgnore]
        public T2DTileObject CurrentTile;
        private T2DTileObject LastTile;
        T2DAnimatedSprite _sprite;
        /// <summary>
        /// Seconds left of the dead state; while it is above zero ProcessTick only counts down.
        /// _SetupInputMap also sets it to 0.2 as a short delay before input takes effect.
        /// </summary>
        private float deadTimeRemaining = 0;
        private T2DAnimatedSprite _deathAnimation;
        /// <summary>
        /// Seconds left of the dot-eating slowdown. It is set to 0.25 each time food is eaten and
        /// decremented every unpaused tick, so normalSpeed uses the dot speeds while it is
        /// positive.
        /// </summary>
        private float _ateDots = 0.0f;
        /// <summary>
        /// Seconds left of a level-won or ghost-eaten wait, counted down in ProcessTick.
        /// </summary>
        private float waitTimeRemaining;
        /// <summary>
        /// Lets ProcessTick keep running while the process list is paused, so the ghost-eaten wait
        /// can end and unpause the game.
        /// </summary>
        private bool ateGhost = false;


        public int PlayerNumber
        {
            get
            {
                return _playerNumber;
            }
            set
            {
                _playerNumber = value;
            }
        }

        [XmlIgnore]
        public T2DSceneObject SceneObject
        {
            get
            {
                return Owner as T2DSceneObject;
            }
        }

        [TorqueXmlSchemaField]
        public T2DAnimatedSprite PakManDeath
        {
            get
            {
                return _deathAnimation;
            }
            set
            {
                _deathAnimation = value;
            }
        }
        /// <summary>
        /// Starts a 5 second dead state: a clone of PakManDeath is registered at the current spot,
        /// and the player is hidden, moved to origin and stopped. ProcessTick shows the player
        /// again once the countdown passes below zero.
        /// </summary>
        public void kill()
        {
            dead = true;
            deadTimeRemaining = 5.0f;
            var deathSprite = _deathAnimation.Clone() as T2DAnimatedSprite;
            deathSprite.Position = SceneObject.Position;
            SceneObject.Visible = false;
            SceneObject.Position = origin;
            SceneObject.Physics.Velocity = Vector2.Zero;
            TorqueObjectDatabase.Instance.Register(deathSprite);
        }

        /// <summary>
        /// Handler for the LevelBeat event: hides the player at origin for 5 seconds through the
        /// wait countdown, with playerWaiting true meanwhile.
        /// </summary>
        public void beatLevel()
        {
            playerWaiting = true;
            waitTimeRemaining = 5.0f;
            SceneObject.Visible = false;
            SceneObject.Position = origin;
            SceneObject.Physics.Velocity = Vector2.Zero;

        }

        /// <summary>
        /// Freezes the game for 0.8 seconds after a ghost is eaten by pausing the process list.
        /// ateGhost lets this component's own tick keep counting the wait down and unpause the game
        /// when it ends.
        /// </summary>
        public void AteGhost()
        {
            playerWaiting = true;
            ateGhost = true;
            waitTimeRemaining = 0.8f;
            ProcessList.Instance.IsPaused = true;
        }
        public void InterpolateTick(float k) { }

        public void ProcessTick(Move move, float elapsed)
        {
            // While the process list is paused, only a ghost-eaten wait keeps ticking; any other
            // pause freezes the player.
            if (ProcessList.Instance.IsPaused && !ateGhost)
            {
                
                return;
            }

            // Decremented before any early return, so the dot slowdown also runs out during the
            // countdowns.
            _ateDots -= elapsed;
            CurrentTile = MapComponent.Instance.getClosestTile(_sceneObject.Position);
            
            if (deadTimeRemaining > 0)
            {
                deadTimeRemaining -= elapsed;
                if (deadTimeRemaining < 0)
                {
                    SceneObject.Visible = true;
                    dead = false;
                }
                return;
            }
            if (waitTimeRemaining > 0)
            {
                waitTimeRemaining -= elapsed;
                if (waitTimeRemaining < 0)
                {
                    SceneObject.Visible = true;
                    playerWaiting = false;
                    ProcessList.Instance.IsPaused = false;
                    ateGhost = false;
                }
                return;
            }
            // Food is checked only when the closest tile differs from the previous tick's, so a
            // tile is eaten once on entry. On the first tick LastTile is null and nothing is
            // eaten.
            if (LastTile != null && (LastTile.GridPosition.X != CurrentTile.GridPosition.X || LastTile.GridPosition.Y != CurrentTile.GridPosition.Y))
            {
                if (FoodOrganizer.Instance.checkFood(CurrentTile.GridPosition.X, CurrentTile.GridPosition.Y))
                {
                    // Eating food starts a 0.25 second window during which normalSpeed picks
                    // PacDotSpeed or FrightDotSpeed.
                    _ateDots = 0.25f;
                }
                // A special item broadcasts ActivateFrightenMode through the event router and
                // starts the shared fright timer from the current definition's FrightTime;
                // normalSpeed treats any positive FrightTime as fright mode.
                if (FoodOrganizer.Instance.checkSpecial(CurrentTile.GridPosition.X, CurrentTile.GridPosition.Y))
                {
                    Stopwatch doesThisWork = new Stopwatch();
                    doesThisWork.Start();
                    EventRouter.Instance.update("ActivateFrightenMode");
                    doesThisWork.Stop();


                    if (doesThisWork.ElapsedMilliseconds > 500)
                    {
                        doesThisWork.Start();
                    }
                    ghostComponent.FrightTime = ghostComponent.getDefinition().FrightTime;
                }

                // If a handler run by these checks set playerWaiting (beatLevel is subscribed to
                // LevelBeat), input is skipped this tick and LastTile keeps its old value.
                if (playerWaiting)
                {
                    return;
                }
            }
            LastTile = CurrentTile;

            // Without a Move the velocity is left as it is and only rescaled below.
            if (move != null)
            {
                // Stick Y is negated, so pushing the stick up (positive Y) gives a negative vec.Y,
                // which tryMoveY reads as a request for the row above.
                var xyMove = new Vector2(move.Sticks[0].X, -move.Sticks[0].Y);
                // The axis the stick leans on more is tried first and the other axis is the
                // fallback. For example, stick (0.8, 0.3) tries a horizontal move, then a vertical
                // one; if neither succeeds the player stops.
                if (Math.Abs(move.Sticks[0].X) > Math.Abs(move.Sticks[0].Y))
                {

                    if (!tryMoveX(xyMove, move) && !tryMoveY(xyMove, move)) _sceneObject.Physics.Velocity = Vector2.Zero;
                }
                else
                {

                    if (!tryMoveY(xyMove, move) && !tryMoveX(xyMove, move)) _sceneObject.Physics.Velocity = Vector2.Zero;
                }
                // rotate if we can

                if (_sceneObject.Physics.Velocity != Vector2.Zero)
                {
                    // Turns the sprite toward the direction of travel, offset by 90 degrees from
                    // the angle T2DVectorUtil gives; a stopped player keeps its last facing.
                    _sceneObject.Rotation = T2DVectorUtil.AngleFromVector(_sceneObject.Physics.Velocity) - 90.0f;
                }

                // The animation plays only while the player moves and pauses on its current frame
                // when the player stops.
                if (_sceneObject.Physics.Velocity == Vector2.Zero)
                {
                    _sprite.PauseAnimation();
                }
                else
                {
                    if (_sprite.AnimationPaused)
                    {
                        _sprite.PlayAnimation();
                    }
                }
            }
            // Only non-zero velocity is rescaled, since normalSpeed normalizes it and a zero
            // vector has no direction.
            if (!Epsilon.VectorIsZero(SceneObject.Physics.Velocity))
            {
                normalSpeed();
            }
            // Recomputes the public CurrentTile from the position, which tryMoveX may have changed
            // by snapping or warping.
            CurrentTile = MapComponent.Instance.getClosestTile(_sceneObject.Position);
            
            
           
        }

        /// <summary>
        /// Replaces the fixed length of 20 set by the velocity setters with Globals.MaxSpeed times
        /// a factor from the level definition, keeping only the direction. Fright with a recent dot
        /// uses FrightDotSpeed, fright alone uses FrightSpeed, a recent dot alone uses PacDotSpeed,
        /// and otherwise PacManSpeed applies. For example, MaxSpeed 100 and a factor of 0.8 give a
        /// speed of 80.
        /// </summary>
        protected void normalSpeed()
        {
            
            T2DTileObject OurTile = MapComponent.Instance.getClosestTile(SceneObject.Position);

            // With no closest tile the speed is left unchanged.
            if (OurTile == null)
                return;

            bool isInFright = false;
            
            bool isInDotMode = false;

            if (ghostComponent.FrightTime > 0)
            {
                isInFright = true;
            }
            if (_ateDots > 0.0f)
            {
                isInDotMode = true;
            }

            float speedFactor = 1.0f;
            if (isInFright && isInDotMode)
            {
                 speedFactor = ghostComponent.getDefinition().FrightDotSpeed;
            }
            else if (isInFright)
            {
                speedFactor = ghostComponent.getDefinition().FrightSpeed;
            }
            else if (isInDotMode)
            {
                 speedFactor = ghostComponent.getDefinition().PacDotSpeed;
            }
            else
            {
                 speedFactor = ghostComponent.getDefinition().PacManSpeed;
            }
            float normalSpeed = SoltaDex.Globals.Globals.MaxSpeed * speedFactor;

            SceneObject.Physics.Velocity = Vector2.Normalize(SceneObject.Physics.Velocity);
            
            SceneObject.Physics.Velocity.Normalize();
            SceneObject.Physics.Velocity *= normalSpeed;
        }
         
        /// <summary>
        /// Starts horizontal travel: snaps Y to the current tile's world Y so the player stays on
        /// the grid line, clears vertical speed, then sets a length of 20. For example, direction
        /// (-1, 0) gives (-20, 0), which normalSpeed rescales in the same tick.
        /// </summary>
        protected void setXVelocity(Vector2 vec)
        {
            _sceneObject.Physics.VelocityX = vec.X;
            _sceneObject.Position = new Vector2(_sceneObject.Position.X, CurrentTile.GetWorldPosition(SoltaDex.map.MapComponent.Instance.OurLayer).Y);
            _sceneObject.Physics.VelocityY = 0;
            _sceneObject.Physics.Velocity = Vector2.Normalize(_sceneObject.Physics.Velocity);
            _sceneObject.Physics.Velocity.Normalize();
            _sceneObject.Physics.Velocity *= 20;
        }

        /// <summary>
        /// Same as the vector overload but takes the direction from the stick's X. Only the sign
        /// survives normalizing, so a stick X of 0.4 becomes 20.
        /// </summary>
        protected void setXVelocity(Move move)
        {
            _sceneObject.Physics.VelocityX = move.Sticks[0].X;
            _sceneObject.Position = new Vector2(_sceneObject.Position.X, CurrentTile.GetWorldPosition(SoltaDex.map.MapComponent.Instance.OurLayer).Y);
            _sceneObject.Physics.VelocityY = 0;
            _sceneObject.Physics.Velocity = Vector2.Normalize(_sceneObject.Physics.Velocity);
            _sceneObject.Physics.Velocity.Normalize();
            _sceneObject.Physics.Velocity *= 20;
        }

        /// <summary>
        /// Vertical counterpart with Y negated: tryMoveY's (0, 1) for up gives a velocity of (0,
        /// -20), and (0, -1) for down gives (0, 20). X is snapped to the tile's world X.
        /// </summary>
        protected void setYVelocity(Vector2 vec)
        {
            _sceneObject.Physics.VelocityY = -vec.Y; //y-axis starts at the top-- have to invert
            _sceneObject.Position = new Vector2(CurrentTile.GetWorldPosition(SoltaDex.map.MapComponent.Instance.OurLayer).X, _sceneObject.Position.Y);
            _sceneObject.Physics.VelocityX = 0;
            _sceneObject.Physics.Velocity = Vector2.Normalize(_sceneObject.Physics.Velocity);
            _sceneObject.Physics.Velocity.Normalize();
            _sceneObject.Physics.Velocity *= 20;
        }

        /// <summary>
        /// Stick-driven version of the vertical setter, negating the stick Y the same way.
        /// </summary>
        protected void setYVelocity(Move move)
        {
            _sceneObject.Physics.VelocityY = -move.Sticks[0].Y; //y-axis starts at the top-- have to invert
            _sceneObject.Position = new Vector2(CurrentTile.GetWorldPosition(SoltaDex.map.MapComponent.Instance.OurLayer).X, _sceneObject.Position.Y);
            _sceneObject.Physics.VelocityX = 0;
            _sceneObject.Physics.Velocity = Vector2.Normalize(_sceneObject.Physics.Velocity);
            _sceneObject.Physics.Velocity.Normalize();
            _sceneObject.Physics.Velocity *= 20;
        }

        /// <summary>
        /// Tries to start or keep horizontal travel and returns whether it did. A stick X beyond
        /// ±0.25 asks for a direction. With ConstantlyMoving set, travel faster than 1 continues
        /// unless the stick is pushed the other way past 0.25. The move is taken if the
        /// neighbouring grid square is legal; facing a wall, it continues only until the player
        /// reaches the current tile's world X.
        /// </summary>
        protected bool tryMoveX(Vector2 vec, Move move)
        {
            Point dest = new Point(CurrentTile.GridPosition.X, CurrentTile.GridPosition.Y);
            bool keepGoingRight = vec.X > -0.25f && SceneObject.Physics.Velocity.X > 1 && SoltaDex.Globals.Globals.ConstantlyMoving;
            bool keepGoingLeft = vec.X < 0.25f && SceneObject.Physics.Velocity.X < -1 && SoltaDex.Globals.Globals.ConstantlyMoving;
            Vector2 myDir = Vector2.Zero;
            if ((vec.X > 0.25f) || keepGoingRight)
            {
                myDir = new Vector2(1, 0);
                dest.X++;
                if (entireMap.Instance.isLegalSquare(dest.X, dest.Y))
                {
                    setXVelocity(myDir);
                    return true;
                }
                // At column 27, moving right with no legal square beyond, the player is moved to
                // warpZone's left position, wrapping to the other side.
                if (_sceneObject.Position.X < CurrentTile.GetWorldPosition(SoltaDex.map.MapComponent.Instance.OurLayer).X && CurrentTile.GridPosition.X != 27)
                {
                    setXVelocity(myDir);
                    return true;
                }
                else if (CurrentTile.GridPosition.X == 27)
                {
                    _sceneObject.Position = warpZone.WarpZoneLeftPosition;
                    return true;
                }
                return false;
            }
            else if ((vec.X < -0.25f) || keepGoingLeft)
            {

                dest.X--;

                myDir = new Vector2(-1, 0);

                CurrentTile.GetWorldPosition(MapComponent.Instance.OurLayer);
                if (entireMap.Instance.isLegalSquare(dest.X, dest.Y))
                {
                    setXVelocity(myDir);
                    return true;
                }
                // Mirror of the right-hand case: column 0 wraps to the right warp position.
                if (_sceneObject.Position.X > CurrentTile.GetWorldPosition(SoltaDex.map.MapComponent.Instance.OurLayer).X && CurrentTile.GridPosition.X != 0)
                {
                    setXVelocity(myDir);
                    return true;
                }
                else if (CurrentTile.GridPosition.X == 0)
                {
                    _sceneObject.Position = warpZone.WarpZoneRightPosition;
                    return true;
                }
                return false;
            }
            return false;
        }

        protected bool tryMoveY(Vector2 vec, Move move)
        {
            // Vertical counterpart of tryMoveX, with no wrap. A negative vec.Y (stick up) targets
            // the row above and a positive one the row below. The same 0.25 dead zone, keep-going
            // rule and run-up to the tile's world Y apply.
            Point dest = new Point(CurrentTile.GridPosition.X, CurrentTile.GridPosition.Y);
            // Positive Y velocity is downward on screen (see setYVelocity), so downward travel
            // continues unless the stick asks to go up.
            bool keepGoingDown = vec.Y > -0.25f && SceneObject.Physics.Velocity.Y > 1 && SoltaDex.Globals.Globals.ConstantlyMoving;
            bool keepGoingUp = vec.Y < 0.25f && SceneObject.Physics.Velocity.Y < -1 && SoltaDex.Globals.Globals.ConstantlyMoving;
            Vector2 myDir = Vector2.Zero;

            if ((vec.Y < -0.25f) || keepGoingUp)
            {
                dest.Y--;
                myDir = new Vector2(0, 1);

                if (entireMap.Instance.isLegalSquare(dest.X, dest.Y))
                {
                    setYVelocity(myDir);
                    return true;
                }
                if (_sceneObject.Position.Y > CurrentTile.GetWorldPosition(SoltaDex.map.MapComponent.Instance.OurLayer).Y)
                {
                    setYVelocity(myDir);
                    return true;
                }
                return false;
            }
            if ((vec.Y > 0.25f) || keepGoingDown)
            {
                dest.Y++;
                myDir = new Vector2(0, -1);

                if (entireMap.Instance.isLegalSquare(dest.X, dest.Y))
                {
                    setYVelocity(myDir);
                    return true;
                }
                if (_sceneObject.Position.Y < CurrentTile.GetWorldPosition(SoltaDex.map.MapComponent.Instance.OurLayer).Y)
                {
                    setYVelocity(myDir);
                    return true;
                }
                return false;
            }
            return false;
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            // Do not allow a null owner or an owner that's not a T2DSceneObject.
            if (!base._OnRegister(owner) || !(Owner is T2DSceneObject))
                return false;

            // The owner is cached and added to the tick list, beatLevel is subscribed to
            // LevelBeat, the current position becomes origin and this instance becomes Instance.
            _sceneObject = owner as T2DSceneObject;
            _sprite = _sceneObject as T2DAnimatedSprite;
            ProcessList.Instance.AddTickCallback(Owner, this);

            EventRouter.Instance.add("LevelBeat", new EventRouter.eventDelegate(beatLevel));
            
            origin = SceneObject.Position;
            Instance = this;
            return true;
        }
        
        /// <summary>
        /// Builds input for the signed-in player; with PlayerId 1 the gamepad looked up is named
        /// "gamepad1", alongside the device named "keyboard".
        /// </summary>
        public void resetControls()
        {
            _SetupInputMap(_sceneObject, SignInGlobals.PlayerId,"gamepad" + SignInGlobals.PlayerId,"keyboard");

        }

        /// <summary>
        /// Opens the main menu through MenuController, raises GamePaused and stops the player.
        /// </summary>
        protected void back()
        {
            GayPakMan.gui.MenuController.Instance.init();
            GayPakMan.gui.MenuController.Instance.Controllable = GayPakMan.gui.MainMenu.Instance;
            GayPakMan.gui.MenuController.Instance.Controllable.onPosses();
            EventRouter.Instance.update("GamePaused");
            SceneObject.Physics.Velocity = Vector2.Zero;
        }

        /// <summary>
        /// In SharkMode, holding A turns off ConstantlyMoving, so tryMoveX and tryMoveY no longer
        /// keep the player moving once the stick is released; releasing A turns it back on. Outside
        /// SharkMode the button does nothing here.
        /// </summary>
        protected void onAPress()
        {
            if (!SoltaDex.Globals.Globals.SharkMode)
                return;

            SoltaDex.Globals.Globals.ConstantlyMoving = false;
        }

        protected void onARelease()
        {
            if (!SoltaDex.Globals.Globals.SharkMode)
                return;

            SoltaDex.Globals.Globals.ConstantlyMoving = true;
        }

        private void _SetupInputMap(TorqueObject player, int playerIndex, string gamePad, string keyboard)
        {
            // Existing move managers are cleared first, so only the new MoveManager feeds Moves to
            // this sprite.
            ProcessList.Instance.clearMoveManagers();
            // Attach the move manager to the player object.
            MoveManager moveManager = new MoveManager();
            
            ProcessList.Instance.SetMoveManager(SceneObject,moveManager);

            // Create a new input map.
            InputMap oInputMap = new InputMap();

            // Assign our use the move manager we created.
            oInputMap.MoveManager = moveManager;
            //dead or won, we need a delay in getting control back
            deadTimeRemaining = 0.2f;
            int gamePadDevice = InputManager.Instance.FindDevice(gamePad);
            // A negative index from FindDevice means no device has that name, and its bindings are
            // skipped.
            if (gamePadDevice >= 0)
            {
                oInputMap.BindMove(gamePadDevice, (int)XGamePadDevice.GamePadObjects.LeftThumbX, MoveMapTypes.StickAnalogHorizontal, 0);
                oInputMap.BindMove(gamePadDevice, (int)XGamePadDevice.GamePadObjects.LeftThumbY, MoveMapTypes.StickAnalogVertical, 0);
                oInputMap.BindCommand(gamePadDevice, (int)XGamePadDevice.GamePadObjects.A, onAPress, onARelease);
                oInputMap.BindCommand(gamePadDevice, (int)Buttons.A, null, null);
                oInputMap.BindCommand(gamePadDevice, (int)Buttons.RightShoulder, null, null);
                oInputMap.BindCommand(gamePadDevice, (int)Buttons.LeftShoulder, null, null);
                oInputMap.BindCommand(gamePadDevice, (int)Buttons.LeftShoulder, null, null);
                oInputMap.BindMove(gamePadDevice, (int)Buttons.DPadLeft, MoveMapTypes.StickDigitalLeft, 0);
                oInputMap.BindMove(gamePadDevice, (int)Buttons.DPadRight, MoveMapTypes.StickDigitalRight, 0);
                oInputMap.BindMove(gamePadDevice, (int)Buttons.DPadUp, MoveMapTypes.StickDigitalUp, 0);
                oInputMap.BindMove(gamePadDevice, (int)Buttons.DPadDown, MoveMapTypes.StickDigitalDown, 0);

                oInputMap.BindMove(gamePadDevice, (int)XGamePadDevice.GamePadObjects.LeftThumbX, MoveMapTypes.StickAnalogHorizontal, 0);
                oInputMap.BindMove(gamePadDevice, (int)XGamePadDevice.GamePadObjects.LeftThumbY, MoveMapTypes.StickAnalogVertical, 0);
                // B calls FoodOrganizer.beatLevel on release only when the KonamiCode global is
                // set and the game is not in trial mode; otherwise B is bound to nothing.
                if (!SoltaDex.Globals.Globals.KonamiCode || Guide.IsTrialMode)
                {
                    oInputMap.BindCommand(gamePadDevice, (int)Buttons.B, null, null);
                }
                else
                {
                    oInputMap.BindCommand(gamePadDevice, (int)Buttons.B, null, FoodOrganizer.Instance.beatLevel);
                }
                // Big Button, Back and Start all open the menu through back.
                oInputMap.BindCommand(gamePadDevice, (int)Buttons.BigButton, back, null);
                oInputMap.BindCommand(gamePadDevice, (int)Buttons.Back, back, null);
                oInputMap.BindCommand(gamePadDevice, (int)Buttons.Start, back, null);

            }
            int keyboardDevice = InputManager.Instance.FindDevice(keyboard);
            if (keyboardDevice >= 0)
            {
                oInputMap.BindMove(keyboardDevice, (int)Keys.Right, MoveMapTypes.StickDigitalRight, 0);
                oInputMap.BindMove(keyboardDevice, (int)Keys.Left, MoveMapTypes.StickDigitalLeft, 0);
                oInputMap.BindMove(keyboardDevice, (int)Keys.Up, MoveMapTypes.StickDigitalUp, 0);
                oInputMap.BindMove(keyboardDevice, (int)Keys.Down, MoveMapTypes.StickDigitalDown, 0);

                oInputMap.BindMove(keyboardDevice, (int)Keys.D, MoveMapTypes.StickDigitalRight, 0);
                oInputMap.BindMove(keyboardDevice, (int)Keys.A, MoveMapTypes.StickDigitalLeft, 0);
                oInputMap.BindMove(keyboardDevice, (int)Keys.W, MoveMapTypes.StickDigitalUp, 0);
                oInputMap.BindMove(keyboardDevice, (int)Keys.S, MoveMapTypes.StickDigitalDown, 0);

                // M on the keyboard calls FoodOrganizer.beatLevel on press, with no Konami or
                // trial check.
                oInputMap.BindCommand(keyboardDevice, (int)Keys.M, FoodOrganizer.Instance.beatLevel, null);
            }
            // The player should be control by this input map.
            InputManager.Instance.PushInputMap(oInputMap.CloneInputMap());
            
        }
    }
}
