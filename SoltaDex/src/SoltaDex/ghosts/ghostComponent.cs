/*
 * Drives one maze ghost as a Torque component: each tick it runs a per-ghost finite-state machine,
 * lets the current state's update steer the ghost tile by tile, rescales its speed from a
 * per-level table, and checks whether it shares a tile with the player, either killing the player
 * or being eaten. The states cover waiting and bobbing in the pen, leaving it, chase and scatter
 * targeting for four behaviours, frightened and blinking modes, and eaten eyes returning to the
 * pen. Static fields hold what every ghost instance shares: the scatter/chase timers, FrightTime,
 * the eaten-ghost count, BlinkysTile, pinkStart and the level table. Only a ghost whose AIType is
 * Aggro advances those timers. Registration has to come first: it reads marker positions,
 * registers every state and event handler, enters the first state and fills the level table once.
 * The PlayerDied, LevelBeat and ActivateFrightenMode events redirect the state machine through
 * playerDied, LevelBeat and ateSpecial.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenveBex.Torque.Core;
using RenveBex.Torque.Sim;
using RenveBex.Torque.Util;
using RenveBex.Torque.T2D;
using RenveBex.Torque.MathUtil;
using RenveBex.Torque.GameUtil;
using TalbeRix.Storage;
using TalbeRix.Menu;
using TalbeRix.GUI;
using Lordato;
using Microsoft.Xna.Framework;
using SoltaDex.player;
using SoltaDex.map;
using StarterGame2D;
using SoltaDex.Globals;

namespace SoltaDex.ghosts
{
    /// <summary>
    /// Component attached to each ghost scene object. It is ticked through ProcessList, acts as the
    /// IFSMObject whose states are registered under the string names below, and reads shared
    /// singletons such as MapComponent, pakController and entireMap while moving.
    /// </summary>
    [TorqueXmlSchemaType]
    public class ghostComponent : TorqueComponent, ITickObject, IFSMObject, IPauseable
    {
        /// <summary>
        /// The AI this instance of this ghost uses
        /// </summary>
        public enum GhostBehavior { Tricky, Aggro, Foolish, Shy }
		/// <summary>
		/// Selects which chase, scatter and pen-release states this ghost uses. It also decides
		/// whether this instance drives the shared timers: only the Aggro ghost counts down
		/// scatterTime, nextScatter and FrightTime and publishes BlinkysTile, so a scene with no
		/// Aggro ghost never advances them.
		/// </summary>
		public GhostBehavior AIType { get { return _aiType; } set { _aiType = value; } }
		private GhostBehavior _aiType;

        /// <summary>
        /// The time left in scatter mode
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public static float scatterTime = 0f;
        /// <summary>
        /// The time until the ghosts enter "Scatter" mode
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public static float nextScatter = 5f;
        /// <summary>
        /// Index into the current level definition's four scatterDefnition steps. ProcessTick
        /// advances it by one each time a scatter period ends, and LevelBeat and the game-over path
        /// reset it to 0. It is static, so every ghost sees the same value.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public static int currentScattter = 0;
        /// <summary>
        /// Shared countdown of the frightened period. Only the Aggro ghost decrements it, and only
        /// while it is not negative, so once it falls below 0 it stays slightly negative until set
        /// again. The states read it as thresholds: below 2 means switch to the blinking shell,
        /// below 0 means fright is over.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public static float FrightTime = 0f;
        /// <summary>
        /// Number of ghosts eaten during the current fright. Each eat scores 300 doubled this many
        /// times, and the counter goes back to 0 when FrightTime crosses below zero while
        /// Globals.PowerUp is set.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public static int GhostsEaten = 0;

        /// <summary>
        /// One step of the scatter/chase cycle. scatterTime is the length of a scatter period, and
        /// nextScatter is the chase countdown that follows it. ProcessTick reads both through
        /// currentScattter.
        /// </summary>
        public class scatterDefnition 
		{
			public float nextScatter;
			public float scatterTime;
			public scatterDefnition(float _nextScatter, float _scatterTime)
			{
				nextScatter=_nextScatter;
				scatterTime=_scatterTime;
			}
		}
		/// <summary>
		/// Bonus item kinds; each level definition records one as CurrentFood.
		/// </summary>
		public enum Foods {Cherry,Strawberry,Peach,Apple,Grapes,Galaxian,Bell,Key}
		/// <summary>
		/// Tuning record for one level: four cycle steps, fright length, pen-release food
		/// thresholds for the Shy and Foolish ghosts, Elroy dot thresholds, speed factors and the
		/// bonus food. The table below holds one record per level, and getDefinition picks the
		/// record for the current level.
		/// </summary>
		public class levelScatterDefinition 
		{
			/// <summary>
			/// Needs at least four steps before copyTo or the cycle code reads it. ProcessTick
			/// indexes it with currentScattter, which reaches 3 on the last step. The capacity of 4
			/// only presizes the list.
			/// </summary>
			public List<scatterDefnition> Levels = new List<scatterDefnition>(4);
			public float FrightTime=5f;
			public int Elroy1DotsLeft=20;
			public int Elroy2DotsLeft=10;
			/// <summary>
			/// Pen release thresholds. InPenHoldingState lets the Foolish or Shy ghost start
			/// leaving once FoodOrganizer.Instance.FoodCount() drops below the matching value, for
			/// example below 150 for the Foolish ghost on level 1.
			/// </summary>
			public int orangeFoolishExitAt;
			public int cyanShyExitAt;
			/// <summary>
			/// Speed factors. normalSpeed multiplies the ghost ones (GhostSpeed, GhostTunnelSpeed,
			/// ElroySpeed, SecondElroySpeed, FrightGhostSpeed) by Globals.MaxSpeed. The other speed
			/// fields are not read in this component.
			/// </summary>
			public float PacManSpeed=0.8f;
			public float PacDotSpeed=0.71f;
			public float GhostSpeed=0.75f;
			public float GhostTunnelSpeed=0.4f;
			public float ElroySpeed=0.8f;
			public float SecondElroySpeed=0.85f;
			public float FrightSpeed=0.95f;
			public float FrightDotSpeed=0.79f;
			public float FrightGhostSpeed=0.5f;
			public Foods CurrentFood;
			/// <summary>
			/// Copies every tuning field into obj and appends fresh copies of this record's first
			/// four cycle steps to obj.Levels. Because the steps are appended rather than replacing
			/// the list, obj should be newly constructed. The source must have at least four steps.
			/// The later table entries are built this way: copy the previous level, then override a
			/// few fields.
			/// </summary>
			public void copyTo(levelScatterDefinition obj)
			{
				obj.FrightTime=FrightTime;
				obj.orangeFoolishExitAt=orangeFoolishExitAt;
				obj.cyanShyExitAt=cyanShyExitAt;
				obj.Elroy1DotsLeft=Elroy1DotsLeft;
				obj.Elroy2DotsLeft=Elroy2DotsLeft;
				obj.PacManSpeed=PacManSpeed;
				obj.PacDotSpeed=PacDotSpeed;
				obj.GhostSpeed=GhostSpeed;
				obj.GhostTunnelSpeed=GhostTunnelSpeed;
				obj.ElroySpeed=ElroySpeed;
				obj.SecondElroySpeed=SecondElroySpeed;
				obj.FrightSpeed=FrightSpeed;
				obj.FrightDotSpeed=FrightDotSpeed;
				obj.FrightGhostSpeed=FrightGhostSpeed;
				obj.CurrentFood = CurrentFood;
				for(int i=0;i<4;i++)
				{
					obj.Levels.Add(new scatterDefnition(Levels[i].nextScatter,Levels[i].scatterTime));
				}
			}
		}
		/// <summary>
		/// Static per-level table shared by all ghosts. The first _OnRegister fills it with 21
		/// entries, where index 0 is level 1 and the last entry serves every level from 21 up.
		/// </summary>
		protected static List<levelScatterDefinition> Levels = new List<levelScatterDefinition>();
		/// <summary>
		/// Maps the 1-based Globals.CurrentLevel to the table: levels 1 to 20 use Levels[level-1],
		/// and any level of 21 or more uses Levels[20]. For example, level 3 reads Levels[2] and
		/// level 30 reads Levels[20]. The table must already be filled when this is called.
		/// </summary>
		public static levelScatterDefinition getDefinition()
		{
			if(Globals.Globals.CurrentLevel<21)
				return Levels[Globals.Globals.CurrentLevel-1];
			else
				return Levels[20];
		}
		/// <summary>
		/// Same mapping for an explicit 1-based level number: 5 gives Levels[4], and 40 gives
		/// Levels[20].
		/// </summary>
		public static levelScatterDefinition getDefinition(int num)
		{
			if(num<21)
				return Levels[num-1];
			else
				return Levels[20];
		}
		
        #region Some Constants

        /// <summary>
        /// Event name that _OnRegister binds to ateSpecial through EventRouter.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public const string ActivateFrightenMode = "ActivateFrightenMode";
        /// <summary>
        /// State names used as keys in FSM.Instance.RegisterState and SetState. Each Execute method
        /// returns one of them to request a transition, and guards compare them against
        /// CurrentState.StateName. A renamed constant therefore changes both the registration and
        /// every return that uses it.
        /// </summary>
        protected const string InPenHolding = "InPenHolding";
        protected const string InPenAlligningMiddle = "InPenAlligningMiddle";
        protected const string InPenComingOut = "InPenComingOut";
        protected const string OutOfPenGoLeft = "OutOfPenGoLeft";
        protected const string PinkyTrickyChaseState = "PinkyTrickyChaseState";
        protected const string PinkyTrickyScatterState = "PinkyTrickyScatterState";

        protected const string RedAggroChaseState = "RedAggroChaseState";
        protected const string RedAggroScatterState = "RedAggroScatterState";

        protected const string OrangeFoolishChaseState = "OrangeFoolishChaseState";
        protected const string OrangeFoolishScatterState = "OrangeFoolishScatterState";

        protected const string CyanShyChaseState = "CyanShyChaseState";
        protected const string CyanShyScatterState = "CyanShyScatterState";
        /// <summary>
        /// BlueModeState names the BlueMode state and BlinkMode names the BlinkingMode state, in
        /// the registration table of _OnRegister.
        /// </summary>
        protected const string BlueModeState = "BlueMode";
        protected const string BlinkMode = "BlinkMode";

        /// <summary>
        /// Serves as the name of PlayerDiedState and as the EventRouter event bound to playerDied.
        /// ProcessTick raises this event when a ghost catches the player, so every registered ghost
        /// resets.
        /// </summary>
        public const string PlayerDied = "PlayerDied";
        protected const string GamePaused = "GamePaused";
        /// <summary>
        /// Name of LevelBeatState. The event that enters it is bound under the separate name
        /// LevelBeat.
        /// </summary>
        protected const string LevelBeatenState = "LevelBeatState";
        /// <summary>
        /// When the ghost got eaten by you
        /// </summary>
        protected const string Eaten = "Eaten";

        /// <summary>
        /// When the spirit of the ghost is headed for the standbay spot in the cage before 
        /// reactivating the ghost
        /// </summary>
        protected const string HeadedIntoPen = "HeadedIntoPen";

        #endregion

        #region Where the ghosts start and their track

        /// <summary>
        /// The scene object of the owner of this component
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public T2DSceneObject SceneObject { get { return Owner as T2DSceneObject; } }


        /// <summary>
        /// Pen start points for the Foolish and Shy ghosts, copied from the orangeOrigin and
        /// cyanOrigin marker objects at registration. LevelBeatState and PlayerDiedState warp the
        /// ghosts back here.
        /// </summary>
        protected Vector2 orangeStart = Vector2.Zero;
        protected Vector2 cyanStart = Vector2.Zero;

        /// <summary>
        /// Scatter targets per behaviour, copied from marker positions at registration. The scatter
        /// states, and the Foolish chase when near the player, pick the candidate grid square whose
        /// vector is nearest one of these.
        /// </summary>
        protected Vector2 orangeScatter = Vector2.Zero;
        protected Vector2 cyanScatter = Vector2.Zero;
        protected Vector2 pinkScatter = Vector2.Zero;
        protected Vector2 redScatter = Vector2.Zero;
        /// <summary>
        /// Point above the pen where ghosts leave it. The Aggro ghost restarts here, the pen states
        /// align X and then Y to it, and eaten eyes stop when within 0.5 of it.
        /// </summary>
        protected Vector2 penExit = Vector2.Zero;

	/// <summary>
	/// Half-height of the in-pen bob: InPenHoldingState reverses the ghost once it is more than
	/// this Y (2) away from pinkStart.Y.
	/// </summary>
	protected Vector2 verticalStartBuffer = new Vector2(0f, 2f);

        protected T2DSceneObject shyMarker;

        #endregion

        #region The Graphics

		/// <summary>
		/// Tile the ghost is moving toward. Each movement state detects when the ghost has passed
		/// it, snaps onto it and chooses the next one. The frightened and eaten updates skip their
		/// turn logic while it is null.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore] 
        public T2DTileObject TargetTile;
		/// <summary>
		/// Tile most recently reached. A queued reversal in ProcessTick sets TargetTile back to it.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore] 
        public T2DTileObject CurrentTile;

        /// <summary>
        /// The animation of the ghost when you eat a powerup
        /// </summary>
        public T2DAnimatedSprite BlueAnimation { get { return _blueAnimation; } set { _blueAnimation = value; } }
        /// <summary>
        /// The animation of the ghost when the powerup is about to wear off
        /// </summary>
        public T2DAnimatedSprite BlinkingAnimation { get { return _blinkingAnimation; } set { _blinkingAnimation = value;} }
        /// <summary>
        /// The template that shows when you eat the ghost
        /// </summary>
        public T2DSceneObject EatenScoreTemplate { get { return _eatenScoreTemplate; } set { _eatenScoreTemplate = value; } }

        private T2DSceneObject _eatenScoreTemplate;
        private T2DAnimatedSprite _blueAnimation;
        private T2DAnimatedSprite _blinkingAnimation;
        /// <summary>
        /// Eyes sprite mounted at LinkPoint1. It stays visible when the body is hidden in eaten
        /// mode, and is hidden while a frightened shell covers the ghost.
        /// </summary>
        private T2DAnimatedSprite _eyes;
        /// <summary>
        /// Static copy of the Aggro ghost's TargetTile, refreshed each tick and after a warp.
        /// CyanShyChase uses it as the base of its target and skips its update while it is null,
        /// and OrangeFoolishChase targets it when far from the player.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public static T2DTileObject BlinkysTile;
		/// <summary>
		/// Cloned blue or blinking sprite mounted over the ghost while frightened. Every swap marks
		/// the old clone for deletion before registering and mounting a new one. ProcessTick treats
		/// a null or unregistered shell as no fright when it decides who wins a collision.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
        public T2DSceneObject FightenedShell;
		/// <summary>
		/// Which shell is currently mounted. checkCap and OutOfPenGoLeftState use these flags to
		/// carry a fright that began in the pen into the matching frightened state once the ghost
		/// is outside.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
        public bool BlueCapOn=false;
		[System.Xml.Serialization.XmlIgnore]
        public bool BlinkCapOn=false;
		/// <summary>
		/// True while eaten eyes travel to penExit. It selects speed factor 1.3, turns off player
		/// collision and reversal, and its clearing by EatenState.update triggers the HeadedIntoPen
		/// transition.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
        public bool eyesHeadingToExit=false;
		[System.Xml.Serialization.XmlIgnore]
        public bool eyesHeadingToPinkyStart=false;
		/// <summary>
		/// Request to turn around. It is set when fright starts and when switching between chase
		/// and scatter, and ProcessTick consumes it on the first tick where every reversal
		/// condition holds.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
        public bool ReversalInQueue=false;
        /// <summary>
        /// Defaults to true, and registration clears it only for the Aggro ghost. While it is true,
        /// ProcessTick skips collision and reversal, and ateSpecial gives the ghost a shell instead
        /// of switching it to BlueMode.
        /// </summary>
        bool _inPen = true;
        [System.Xml.Serialization.XmlIgnore]
        public bool inPen { get { return _inPen; } set { _inPen = value; } }
        

        #endregion
        
        #region The States
        /// <summary>
        /// Backing fields for the IFSMObject state properties. ProcessTick casts CurrentState to
        /// GhostAIState to call update and reads StateName in its guards.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        FSMState _currentState;
		[System.Xml.Serialization.XmlIgnore] 
        public FSMState CurrentState
        {
            get
            {
                return _currentState;
            }
            set
            {
                _currentState = value;
            }
        }
        /// <summary>
        /// Read by the chase and scatter Enter methods, which queue a reversal only when switching
        /// from one of those kinds to the other, and by the reversal guard at the end of
        /// ProcessTick.
        /// </summary>
        FSMState _prevState;
		[System.Xml.Serialization.XmlIgnore]
        public FSMState PreviousState
        {
            get
            {
                return _prevState;
            }
            set
            {
                _prevState = value;
            }
        }
		MemberSpecificFSMState _mCurrentState;
        MemberSpecificFSMState _mPreviousState;
        #endregion

		#region Events
				/// <summary>
        /// Does the PlayerDied event. Resets the ghost to its starting state
        /// </summary>
        public void playerDied()
        {
            // Entering PlayerDied warps the ghost to its start point and zeroes its velocity in
            // PlayerDiedState.Enter. Afterwards the eyes flag is cleared and the body shown again,
            // so a ghost that was eaten or frightened restarts as a normal ghost.
            FSM.Instance.SetState(this, PlayerDied);
			eyesHeadingToExit=false;
            SceneObject.Visible = true;
            _eyes.SnapToMount();

        }

        /// <summary>
        /// Handler for the LevelBeat event: resets the ghost through LevelBeatState, then restarts
        /// the shared cycle from step 0 of whatever definition getDefinition returns at this
        /// moment. Each registered ghost runs this, so the shared timers are set repeatedly with
        /// the same values.
        /// </summary>
        public void LevelBeat()
        {
            FSM.Instance.SetState(this, LevelBeatenState);
            SceneObject.Visible = true;

			currentScattter=0;
			scatterTime=getDefinition().Levels[0].scatterTime;
			nextScatter=getDefinition().Levels[0].nextScatter;

            eyesHeadingToExit=false;
            _eyes.SnapToMount();
            _eyes.Visible = true;
             // Drops any reversal queued before the level ended, so the ghost does not turn around
             // as soon as it leaves the pen in the next level.
             ReversalInQueue = false;
        }

        /// <summary>
        /// Does the activateFrightenMode event. Changes the ghosts sprites and moves them into the frightened mode
        /// </summary>
        public void ateSpecial()
        {
            // Eaten eyes, and ghosts on their way back into the pen, ignore the power-up.
            if (CurrentState.StateName == Eaten || CurrentState.StateName == HeadedIntoPen)
                return;
            // Outside the pen, BlueMode.Enter handles the shell, hiding and reversal. Inside the
            // pen the ghost keeps its pen state and only gets the blue shell and BlueCapOn, which
            // checkCap and OutOfPenGoLeftState act on later.
            if (!inPen)
                FSM.Instance.SetState(this, BlueModeState);
            else
            {

                // ProcessTick only applies the reversal once the ghost is out of the pen, so this
                // request waits until the ghost has left.
                ReversalInQueue = true;
                // Any earlier shell is removed first so repeated power-ups do not stack clones.
                if (FightenedShell != null)
                    FightenedShell.MarkForDelete = true;
                BlueCapOn = true;
                FightenedShell = BlueAnimation.Clone() as T2DSceneObject;
                _eyes.Visible = false;
                // Body and eyes are hidden so only the mounted shell shows.
                SceneObject.Visible = false;

                TorqueObjectDatabase.Instance.Register(FightenedShell);
                FightenedShell.Mount(SceneObject, "");
            }
            _eyes.SnapToMount();
        }
		#endregion

        #region ITickObject Members
        /// <summary>
        /// Calc the tick, is it time to change speed, state, is it time to respawn, die, etc, etc
        /// </summary>
        /// <param name="move"></param>
        /// <param name="dt"></param>
        public void ProcessTick(Move move, float dt)
        {
            // FSM.Instance.Execute runs before the state's update on every tick, so update works
            // on whichever state is current after that call. The cast assumes the current state
            // derives from GhostAIState.
            FSM.Instance.Execute(this);
            (CurrentState as GhostAIState).update(dt,this);
			
            // Fallback when the eyes were not found at registration; the frame logic below needs
            // them.
            if (_eyes == null)
            {
                _eyes = SceneObject.GetMountedObject("LinkPoint1") as T2DAnimatedSprite;
            }
            // Picks the eyes frame from the larger velocity component. When horizontal dominates,
            // the frame is 1, or 3 if X is positive; otherwise (including equal components or no
            // motion) the frame is 0, or 2 if Y is negative. For velocity (-5, 2) the frame is 1.
            if (Math.Abs(SceneObject.Physics.Velocity.X) > Math.Abs(SceneObject.Physics.Velocity.Y))
            {
                _eyes.SetAnimationFrame(1);
                if (SceneObject.Physics.Velocity.X > 0)
                    _eyes.SetAnimationFrame(3);
            }
            else
            {
					_eyes.SetAnimationFrame(0);
					if (SceneObject.Physics.Velocity.Y < 0)
                        _eyes.SetAnimationFrame(2);
            }
            // Only the Aggro ghost advances FrightTime, by dt per tick, and only while it is not
            // negative. On the tick it crosses below 0, the eaten-ghost streak resets and a
            // still-playing power-up sound is stopped and cleared.
            if (FrightTime >= 0 && AIType == GhostBehavior.Aggro)
            {
                FrightTime -= dt;
                if (FrightTime < 0 && Globals.Globals.PowerUp != null)
                {
                    GhostsEaten = 0;
                    if (Globals.Globals.PowerUp.IsPlaying)
                    {
                        Globals.Globals.PowerUp.Stop(Microsoft.Xna.Framework.Audio.AudioStopOptions.AsAuthored);
                        Globals.Globals.PowerUp = null;
                    }
                }
            }

			// The cycle timers pause while the player is dead or waiting. The single & evaluates
			// both flags, and the test reads as "not dead and not waiting".
			if (!pakController.Instance.dead==true & !pakController.Instance.playerWaiting==true)
			{
            // Scatter phase. When scatterTime drops below 0, the chase countdown is loaded from
            // the current step and the step index advances. On level 1, after the first scatter of
            // 7 runs out, nextScatter becomes Levels[0].nextScatter (20) and currentScattter
            // becomes 1.
            if (_aiType == GhostBehavior.Aggro && scatterTime > 0f)
            {
                scatterTime -= dt;
                if (scatterTime < 0)
                {
                    nextScatter = getDefinition().Levels[currentScattter].nextScatter;
					currentScattter++;
                }
            }
			else if (_aiType == GhostBehavior.Aggro && nextScatter>0f)
			{
				// Chase phase. When nextScatter drops below 0, the scatter length of the step just
				// reached is loaded. The chase states switch to scatter as soon as scatterTime is
				// positive, and the scatter states switch back once it is negative; a value of
				// exactly 0 (the initial static value) triggers neither.
				nextScatter -= dt;
                if (nextScatter < 0)
                {

                    scatterTime = getDefinition().Levels[currentScattter].scatterTime;
					
                }
			}
			}
			
            // Publishes the Aggro ghost's heading tile for the Shy and Foolish chase targeting.
            if (_aiType == GhostBehavior.Aggro && TargetTile!=null)
            {
                BlinkysTile = TargetTile;
            }
            // Contact test on grid tiles, skipped while in the pen, while travelling as eyes, or
            // while heading into the pen. A hit means the ghost's closest tile and the player's
            // current tile have the same grid coordinates.
            if (!inPen && !eyesHeadingToExit && CurrentState.StateName != HeadedIntoPen)
            {
                T2DTileObject p = MapComponent.Instance.getClosestTile(SceneObject.Position);
                if(p._gridPosition.X==pakController.Instance.CurrentTile.GridPosition.X && p._gridPosition.Y==pakController.Instance.CurrentTile.GridPosition.Y)
                {
                    // Without an active fright (FrightTime below 0, no shell, or an unregistered
                    // shell) contact kills the player; otherwise the ghost is eaten.
                    if (FrightTime < 0f || FightenedShell == null || !FightenedShell.IsRegistered)
                    {
						// Kills the player, broadcasts PlayerDied so every ghost resets through
						// playerDied, plays the death sound, and then takes a life.
						pakController.Instance.kill();
						EventRouter.Instance.update(PlayerDied);
						SoundManager.Instance.PlaySound("effects","pakDied");
						// With more than one life left, one is taken. On the last life the game
						// restarts: lives go back to 5, the score is added to the high-score list
						// under the gamer tag and saved, and then level, score, map, bonus points,
						// music, the shared cycle and both Elroy flags return to their first-level
						// values.
						if(Globals.Globals.LivesRemaining>1)
						{
							Globals.Globals.LivesRemaining--;
							LifeManager.Instance.setLives();
						}
						else
						{
							Globals.Globals.LivesRemaining = 5;
							LifeManager.Instance.setLives();
							StartScreenComponent.Instance._setupInputMap();
							Globals.Globals.CurrentLevel=1;
							Globals.Globals.Stats.addScore(new HighScore(Globals.Globals.CurrentScore ,Globals.SignInGlobals.GamerTag));
					    	StoredStats.save();
							Globals.Globals.CurrentScore=0;
							MapComponent.Instance.resetMap();
							bonusPoints.Instance.reset();
							currentScattter=0;
							Lordato.Music.MusicManager.Instance.MusicChoice = Lordato.Music.MusicManager.MainMusic;
                            // CurrentLevel was set to 1 above, so this reloads step 0 of
                            // Levels[0].
                            scatterTime = getDefinition().Levels[0].scatterTime;
                            nextScatter = getDefinition().Levels[0].nextScatter;

							
							Globals.Globals.FirstElroy=false;
							Globals.Globals.SecondElroy=false;
						}
                    }
                    else
                    {
                        // The ghost is eaten and switches to Eaten. Its value doubles for each
                        // ghost already eaten this fright: 300 × 2^GhostsEaten, so the third ghost
                        // (GhostsEaten = 2 before the increment) scores 1200 and the fourth scores
                        // 2400.
                        FSM.Instance.SetState(this, Eaten);

                        int foodVal = 300;
                        for (int i = 0; i < GhostsEaten; i++)
                        {
                            foodVal *= 2;
                        }
                        GhostsEaten++;

                        Globals.Globals.CurrentScore += foodVal;
                        // A clone of the score template is placed at the ghost's position with the
                        // value as its text, and is registered so it appears in the scene.
                        T2DSceneObject eatenScore = EatenScoreTemplate.Clone() as T2DSceneObject;
                        eatenScore.Position = SceneObject.Position;
                        
						SoundManager.Instance.PlaySound("effects","eaten");
                        InSceneTextElement scoreText = eatenScore.Components.FindComponent<InSceneTextElement>();
                        scoreText.Text = foodVal.ToString();

                        TorqueObjectDatabase.Instance.Register(eatenScore);
                        pakController.Instance.AteGhost();
                    }
                }
            }
            // Speed is rescaled only while moving, because normalising a zero vector would divide
            // by zero. Since this runs every tick, the 10-unit velocities that states assign keep
            // only their direction.
            if (!Epsilon.VectorIsZero(SceneObject.Physics.Velocity))
                normalSpeed();
            // A queued reversal is applied only outside the pen, not as eyes, not while heading
            // into the pen, and not in or just after OutOfPenGoLeft. The ghost then aims back at
            // the tile it just left and its velocity is negated; otherwise the request stays
            // queued for a later tick.
            if (ReversalInQueue && CurrentTile != null && !inPen && !eyesHeadingToExit && CurrentState.StateName != HeadedIntoPen && PreviousState.StateName != OutOfPenGoLeft && CurrentState.StateName != OutOfPenGoLeft)
            {
                TargetTile = CurrentTile;
                SceneObject.Physics.Velocity *= -1;
                ReversalInQueue = false;
            }
        }
        /// <summary>
        /// Sets the ghost at the right speed
        /// </summary>
        protected void normalSpeed()
        {
            #region Check for warp zone, check for special levels

            // The closest tile decides tunnel speed; with no tile found, the velocity is left as
            // it is.
            T2DTileObject p = MapComponent.Instance.getClosestTile(SceneObject.Position);
            if (p==null)
                return;
            bool inTunnel = false;
            bool fright = false;
            bool elroy = Globals.Globals.FirstElroy;
            bool elroy2 = Globals.Globals.SecondElroy;
            bool eyesMode = eyesHeadingToExit;

            if (slowTunnel.isTunnel(p.GridPosition))
                inTunnel = true;

            // Fright speed applies to every ghost while the shared FrightTime is positive, whether
            // or not this ghost carries a shell.
            if (FrightTime > 0)
                fright = true;

            #endregion
            float speed = 1;

            #region Speed OVERRIDE for ghosts

            // The speed factor is chosen by priority: eyes 1.3, then tunnel, then fright, then
            // first Elroy, then second Elroy (both Aggro only), else normal. If both Elroy flags
            // are set, the first Elroy speed wins. On level 1, a frightened ghost outside the
            // tunnel gets 0.5.
            if (eyesMode)
                speed = 1.3f;
            else if (inTunnel)
                speed = getDefinition().GhostTunnelSpeed;
            else if (fright)
                speed = getDefinition().FrightGhostSpeed;
            else if (_aiType == GhostBehavior.Aggro && elroy != false)
                speed = getDefinition().ElroySpeed;
            else if (_aiType == GhostBehavior.Aggro && elroy2 != false)
                speed = getDefinition().SecondElroySpeed;
            else
				speed = getDefinition().GhostSpeed;
            #endregion

            // Direction is kept and the length replaced by MaxSpeed × factor; if MaxSpeed were 10,
            // factor 0.75 would give a velocity of length 7.5.
            float maxSpeed = (Globals.Globals.MaxSpeed) * speed;

            SceneObject.Physics.Velocity = Vector2.Normalize(SceneObject.Physics.Velocity);
            SceneObject.Physics.Velocity.Normalize();
            SceneObject.Physics.Velocity *= maxSpeed;
        }
        /// <summary>
        /// Needed by the ITickObject interface. Goes between ticks. Not used
        /// </summary>
        /// <param name="k"></param>
        public void InterpolateTick(float k)
        {
        }

        #endregion


        /// <summary>
        /// Execute never requests a transition, so a ghost in this state stays there until
        /// something calls SetState.
        /// </summary>
        protected class GamePausedState : FSMState
        {
            public override string Execute(IFSMObject obj)
            {
                return null;
            }
        }

        #region GhostAIState class

        /// <summary>
        /// Abstract class that is the parent for all ghost AI states. Provides references to outside of this class
        /// </summary>
        protected class GhostAIState : FSMState
        {
            /// <summary>
            /// Per-tick movement hook, called by ProcessTick after FSM.Instance.Execute; the base
            /// does nothing.
            /// </summary>
            public virtual void update(float dt, ghostComponent gc)
            {
            }
            /// <summary>
            /// Handles frights for ghosts that are in or leaving the pen, whose states never switch
            /// to BlueMode. Once FrightTime is below 2, the blue shell is replaced by a blinking
            /// clone. Once it is below 0, the blinking shell is removed and body and eyes are shown
            /// again.
            /// </summary>
            public void checkCap(ghostComponent gc)
            {

                if (gc.BlueCapOn && FrightTime < 2)
                {
                        if (gc.FightenedShell != null)
                            gc.FightenedShell.MarkForDelete = true;

                        gc.FightenedShell = gc.BlinkingAnimation.Clone() as T2DSceneObject;

                        TorqueObjectDatabase.Instance.Register(gc.FightenedShell);
                        gc.FightenedShell.Mount(gc.SceneObject, "");
                        gc.BlueCapOn = false;
                        gc.BlinkCapOn = true;
                }
                else if (gc.BlinkCapOn && FrightTime < 0)
                {
                    if (gc.FightenedShell != null)
                        gc.FightenedShell.MarkForDelete = true;
                    {
                        gc.FightenedShell.MarkForDelete = true;
                        gc.SceneObject.Visible = true;
                        gc._eyes.Visible = true;
                        gc.BlinkCapOn = false;
                    }

                }
            }
            public void checkEyes(ghostComponent gc)
            {

            }
			/// <summary>
			/// Defaults: no entry or exit work. Execute returns null, which the states in this
			/// component use to mean staying in the current state.
			/// </summary>
			public override void Enter(IFSMObject obj)
            {
            }
            public override string Execute(IFSMObject obj)
            {
                return null;
            }
            public override void Exit(IFSMObject obj)
            {
				
            }
        }

        #endregion

        #region FrightenedState Classes
        /// <summary>
        /// Class that handles when ghosts are in "frightened" mode
        /// </summary>
        protected class FrightenedState : GhostAIState
        {
			/// <summary>
			/// past is set by update on the tick the ghost passes TargetTile and is read by the
			/// subclass update that called base.update in that same tick. legalTargetSquares holds
			/// that tick's candidate grid squares.
			/// </summary>
			protected bool past = false;
			protected List<Vector2> legalTargetSquares = new List<Vector2>();
            public override void Enter(IFSMObject obj)
            {
                base.Enter(obj);
            }

            /// <summary>
            /// Used when no neighbour is a candidate, which happens at the tunnel ends. A target at
            /// grid X ≤ 0 moves the ghost to the right warp position and aims one tile further
            /// left; a target at X ≥ 27 moves it to the left warp position and aims one tile right.
            /// Any other target keeps the position. The Aggro ghost republishes BlinkysTile
            /// afterwards.
            /// </summary>
            protected void setToWarp(ghostComponent gc)
            {
                gc.SceneObject.Physics.Velocity.Normalize();
                if (gc.TargetTile.GridPosition.X <= 0)
                {
                    gc.SceneObject.Position = warpZone.WarpZoneRightPosition;
                    gc.CurrentTile = MapComponent.Instance.getClosestTile(gc.SceneObject.Position);
                    gc.TargetTile = MapComponent.Instance.OurLayer.GetTileByGridCoords(gc.CurrentTile.GridPosition.X - 1, gc.CurrentTile.GridPosition.Y);
                }
                else if (gc.TargetTile.GridPosition.X >= 27)
                {
                    gc.SceneObject.Position = warpZone.WarpZoneLeftPosition;
                    gc.CurrentTile = MapComponent.Instance.getClosestTile(gc.SceneObject.Position);
                    gc.TargetTile = MapComponent.Instance.OurLayer.GetTileByGridCoords(gc.CurrentTile.GridPosition.X + 1, gc.CurrentTile.GridPosition.Y);
                }
                if (gc.AIType == GhostBehavior.Aggro)
                    ghostComponent.BlinkysTile = gc.TargetTile;
            }
            /// <summary>
            /// Detects passing the target. incomingDir points from the target to the ghost and
            /// outgoingDir along the velocity; they match only once the ghost has moved beyond the
            /// target in its direction of travel. For example, moving right at (10.2, 5) toward a
            /// target at (10, 5) makes both (1, 0), so past becomes true.
            /// </summary>
            public override void update(float dt, ghostComponent gc)
            {
				if(gc.TargetTile==null)
					return;
				Vector2 targetPosition;
				targetPosition = gc.TargetTile.GetWorldPosition(MapComponent.Instance.OurLayer);
				Vector2 incomingDir;
				Vector2 outgoingDir;
				incomingDir = gc.SceneObject.Position - targetPosition;
				incomingDir.Normalize();
				outgoingDir = gc.SceneObject.Physics.Velocity;
				outgoingDir.Normalize();
				past=false;
				if (Epsilon.VectorIsZero(outgoingDir - incomingDir))
					past = true;
                if(past)
                {
					bool Up=false;
					bool Down=false;
					bool Left=false;
					bool Right=false;
                    // Snaps onto the target so the next leg starts exactly on the grid.
                    gc.SceneObject.Position = gc.TargetTile.GetWorldPosition(MapComponent.Instance.OurLayer);
					//The Vector2's don't cross outside of the legal path locations
					legalTargetSquares.Clear();
					
					//Check Right
					if(entireMap.Instance.isLegalSquare(gc.TargetTile.GridPosition.X+1, gc.TargetTile.GridPosition.Y))
					{
					// outgoingDir + (1, 0) is zero only when moving left, so the square straight
					// behind the ghost is never a candidate; the other three directions test the
					// same way.
					if (!Epsilon.VectorIsZero(outgoingDir + new Vector2(1,0)))
                            Right = true;
					}
					//Check Left
					if(entireMap.Instance.isLegalSquare(gc.TargetTile.GridPosition.X-1, gc.TargetTile.GridPosition.Y))
					{
					
					if (!Epsilon.VectorIsZero(outgoingDir + new Vector2(-1,0)))
                            Left = true;
					}
					//Check up
					if(entireMap.Instance.isLegalSquare(gc.TargetTile.GridPosition.X, gc.TargetTile.GridPosition.Y-1) && !Epsilon.VectorIsZero(outgoingDir + new Vector2(0,-1)))
                        Up = true;
					
					//Check down
					if(entireMap.Instance.isLegalSquare(gc.TargetTile.GridPosition.X, gc.TargetTile.GridPosition.Y+1))
					{
					
					if (!Epsilon.VectorIsZero(outgoingDir + new Vector2(0,1)))
                            Down = true;
					}
					// Candidates are added in the order right, left, up, down. Every selection
					// loop replaces its best square only on a strictly better distance, so ties go
					// to the earlier direction in this order.
					if(Right)
						legalTargetSquares.Add(new Vector2(gc.TargetTile.GridPosition.X + 1, gc.TargetTile.GridPosition.Y));
					if(Left)
						legalTargetSquares.Add(new Vector2(gc.TargetTile.GridPosition.X - 1, gc.TargetTile.GridPosition.Y));
					if(Up)
						legalTargetSquares.Add(new Vector2(gc.TargetTile.GridPosition.X, gc.TargetTile.GridPosition.Y-1));
					if(Down)
						legalTargetSquares.Add(new Vector2(gc.TargetTile.GridPosition.X, gc.TargetTile.GridPosition.Y+1));
                }
            }
        }
		/// <summary>
		/// Frightened state for a ghost outside the pen: at each tile it flees by taking the
		/// candidate square farthest from the player's tile.
		/// </summary>
		protected class BlueMode : FrightenedState
		{
			
			/// <summary>
			/// Replaces any shell with a fresh blue clone, marks the ghost as out of the pen, hides
			/// body and eyes, and queues a reversal so the ghost turns around on the next eligible
			/// tick.
			/// </summary>
			public override void Enter(IFSMObject obj)
			{
				ghostComponent gc = obj as ghostComponent;
                       if (gc.FightenedShell != null)
                            gc.FightenedShell.MarkForDelete = true;
		    gc.inPen = false;
                        gc.FightenedShell = gc.BlueAnimation.Clone() as T2DSceneObject;

                        TorqueObjectDatabase.Instance.Register(gc.FightenedShell);
                        gc.FightenedShell.Mount(gc.SceneObject, "");
				gc.SceneObject.Visible=false;
				gc._eyes.Visible=false;
				gc.BlueCapOn = true;
                gc.ReversalInQueue = true;
				base.Enter(obj);
			}
			
            public override void update(float dt, ghostComponent gc)
            {
                base.update(dt, gc);
				if(gc.TargetTile==null)
					return;
                // Keeps the candidate farthest from the player. Vector2.Zero means nothing chosen
                // yet, so the first candidate is taken before comparing. Example: with the player
                // at (10, 10), candidate (12, 5) is √29 ≈ 5.39 away and (8, 6) is √20 ≈ 4.47 away,
                // so (12, 5) is chosen.
                if(past)
                {
                    Vector2 playerPos = new Vector2(pakController.Instance.CurrentTile.GridPosition.X, pakController.Instance.CurrentTile.GridPosition.Y);
                    Vector2 bestSquare = Vector2.Zero;

                    foreach (Vector2 v in legalTargetSquares)
                    {
                        if (bestSquare == Vector2.Zero)
                            bestSquare = v;
                        Vector2 bestOffset = bestSquare - playerPos;
                        if (bestOffset.Length() < (v - playerPos).Length())
                            bestSquare = v;
                    }
					// No candidates means the ghost is at a tunnel end, so it warps instead of
					// turning.
					if (legalTargetSquares.Count <= 0)
                	{
                	    setToWarp(gc);
                	    return;
                	}
					// The reached tile becomes CurrentTile and the chosen square becomes
					// TargetTile. The velocity becomes the unit step between them times 10, and
					// normalSpeed rescales it later in the same tick.
					T2DTileObject reachedTile = gc.TargetTile;
					gc.CurrentTile=reachedTile;
					gc.TargetTile = MapComponent.Instance.getTileByGridCoord((int)bestSquare.X, (int)bestSquare.Y);
					if(gc.TargetTile==null)
						gc.TargetTile = MapComponent.Instance.getTileByGridCoord((int)bestSquare.X, (int)bestSquare.Y);
					Vector2 newDir = new Vector2(gc.TargetTile.GridPosition.X-reachedTile.GridPosition.X ,gc.TargetTile.GridPosition.Y-reachedTile.GridPosition.Y);
					newDir.Normalize();
					newDir*=10f;
					gc.SceneObject.Physics.Velocity=newDir;
                }
            }

            /// <summary>
            /// Switches to blinking once less than 2 of FrightTime remains.
            /// </summary>
            public override string Execute(IFSMObject obj)
            {
				if (FrightTime < 2f)
                    return BlinkMode;
					
                return null;
            }
			/// <summary>
			/// Removes the blue shell; BlinkingMode.Enter mounts its own clone.
			/// </summary>
			public override void Exit(IFSMObject obj)
			{
				ghostComponent gc = obj as ghostComponent;
				gc.FightenedShell.MarkForDelete = true;
				base.Exit(obj);
			}
		}
		/// <summary>
		/// Final part of a fright: the same fleeing as BlueMode, shown with the blinking shell.
		/// </summary>
		protected class BlinkingMode : FrightenedState
		{
			
			/// <summary>
			/// Swaps in a blinking clone and flips the cap flags. Visibility is not changed here,
			/// so body and eyes stay as they were when the state was entered.
			/// </summary>
			public override void Enter(IFSMObject obj)
			{
				ghostComponent gc = obj as ghostComponent;
                       if (gc.FightenedShell != null)
                            gc.FightenedShell.MarkForDelete = true;
		    gc.inPen = false;
                        gc.FightenedShell = gc.BlinkingAnimation.Clone() as T2DSceneObject;

                        TorqueObjectDatabase.Instance.Register(gc.FightenedShell);
                        gc.FightenedShell.Mount(gc.SceneObject, "");
				
				gc.BlueCapOn = false;
				gc.BlinkCapOn = true;
				base.Enter(obj);
			}
			
            public override void update(float dt, ghostComponent gc)
            {
                base.update(dt, gc);
				if(gc.TargetTile==null)
					return;
                if (past)
                {
                    Vector2 playerPos = new Vector2(pakController.Instance.CurrentTile.GridPosition.X, pakController.Instance.CurrentTile.GridPosition.Y);
                    Vector2 bestSquare = Vector2.Zero;

                    foreach (Vector2 v in legalTargetSquares)
                    {
                        if (bestSquare == Vector2.Zero)
                            bestSquare = v;
                        Vector2 bestOffset = bestSquare - playerPos;
                        if (bestOffset.Length() < (v - playerPos).Length())
                            bestSquare = v;
                    }
					if (legalTargetSquares.Count <= 0)
                	{
                	    setToWarp(gc);
                	    return;
                	}
					T2DTileObject reachedTile = gc.TargetTile;
					gc.CurrentTile=reachedTile;
					gc.TargetTile = MapComponent.Instance.getTileByGridCoord((int)bestSquare.X, (int)bestSquare.Y);
					if(gc.TargetTile==null)
						gc.TargetTile = MapComponent.Instance.getTileByGridCoord((int)bestSquare.X, (int)bestSquare.Y);
					Vector2 newDir = new Vector2(gc.TargetTile.GridPosition.X-reachedTile.GridPosition.X ,gc.TargetTile.GridPosition.Y-reachedTile.GridPosition.Y);
					newDir.Normalize();
					newDir*=10f;
					gc.SceneObject.Physics.Velocity=newDir;
                }
            }

            /// <summary>
            /// When FrightTime falls below 0, the ghost returns to its behaviour's scatter state if
            /// the shared scatterTime is positive, and to its chase state otherwise. Until then it
            /// stays here.
            /// </summary>
            public override string Execute(IFSMObject obj)
            {
                ghostComponent gc = obj as ghostComponent;

                if (FrightTime < 0f)
                {
                    bool scatter = false;
                    if (ghostComponent.scatterTime > 0f)
                        scatter = true;
                    switch (gc.AIType)
                    {
                        case (GhostBehavior.Aggro):
                            if (scatter)
                                return RedAggroScatterState;
                            return RedAggroChaseState;
                        case (GhostBehavior.Foolish):
                            if (scatter)
                                return OrangeFoolishScatterState;
                            return OrangeFoolishChaseState;
                        case (GhostBehavior.Tricky):
                            if (scatter)
                                return PinkyTrickyScatterState;
                            return PinkyTrickyChaseState;
                        case (GhostBehavior.Shy):
                            if (scatter)
                                return CyanShyScatterState;
                            return CyanShyChaseState;
                    }
                }
                return null;
            }
			/// <summary>
			/// Removes the shell and shows body and eyes again.
			/// </summary>
			public override void Exit(IFSMObject obj)
			{
				ghostComponent gc = obj as ghostComponent;
				gc.FightenedShell.MarkForDelete = true;
				gc.SceneObject.Visible=true;
				gc._eyes.Visible=true;
				gc.BlinkCapOn = false;
				base.Exit(obj);
			}
        }
        #endregion
        /// <summary>
        /// When Level is won
        /// </summary>
        protected class LevelBeatState : GhostAIState
        {
            /// <summary>
            /// Puts each ghost back at its start, stopped: Aggro at penExit and counted as outside
            /// the pen, Foolish and Shy at their origins, and Tricky at the shared pinkStart.
            /// </summary>
            public override void Enter(IFSMObject obj)
            {


                ghostComponent gc = obj as ghostComponent;
                gc.inPen = true;
                switch (gc.AIType)
                {
                    case GhostBehavior.Aggro:
                        gc.SceneObject.WarpToPosition(gc.penExit, 0f);
                        gc.inPen = false;
                        break;
                    case GhostBehavior.Foolish:
                        gc.SceneObject.WarpToPosition(gc.orangeStart, 0f);
                        break;
                    case GhostBehavior.Shy:
                        gc.SceneObject.WarpToPosition(gc.cyanStart, 0f);
                        break;
                    case GhostBehavior.Tricky:
                        gc.SceneObject.WarpToPosition(pinkStart, 0f);
                        break;
                }
                gc.SceneObject.Physics.Velocity = Vector2.Zero;
                base.Enter(obj);
            }
            /// <summary>
            /// Holds the ghosts while pakController reports the player waiting. Then Aggro leaves
            /// through OutOfPenGoLeft, Tricky starts climbing out, and Foolish and Shy go back to
            /// holding until their food thresholds are met.
            /// </summary>
            public override string Execute(IFSMObject obj)
            {
                ghostComponent gc = obj as ghostComponent;
                if (!pakController.Instance.playerWaiting)
                {
                    switch (gc.AIType)
                    {
                        case GhostBehavior.Aggro:
                            return OutOfPenGoLeft;

                        case GhostBehavior.Foolish:
                            return InPenHolding;

                        case GhostBehavior.Shy:
                            return InPenHolding;

                        case GhostBehavior.Tricky:
                            return InPenComingOut;

                    }
                }
                return null;

            }
            public override void update(float dt, ghostComponent gc)
            {

            }
        }
        /// <summary>
        /// State for when the player dies
        /// </summary>
        protected class PlayerDiedState : GhostAIState
        {
            /// <summary>
            /// Same reset of position, pen flag and velocity as LevelBeatState.Enter.
            /// </summary>
            public override void Enter(IFSMObject obj)
            {
               

				 ghostComponent gc = obj as ghostComponent;
                gc.inPen = true;
                switch (gc.AIType)
                {
                    case GhostBehavior.Aggro:
                        gc.SceneObject.WarpToPosition(gc.penExit, 0f);
                        gc.inPen = false;
                        break;
                    case GhostBehavior.Foolish:
                        gc.SceneObject.WarpToPosition(gc.orangeStart, 0f);
                        break;
                    case GhostBehavior.Shy:
                        gc.SceneObject.WarpToPosition(gc.cyanStart, 0f);
                        break;
                    case GhostBehavior.Tricky:
                        gc.SceneObject.WarpToPosition(pinkStart, 0f);
                        break;
                }
                gc.SceneObject.Physics.Velocity = Vector2.Zero;
                base.Enter(obj);
            }
            /// <summary>
            /// Holds the ghosts until the player is no longer dead, then releases them the same way
            /// as after a beaten level.
            /// </summary>
            public override string Execute(IFSMObject obj)
            {
                ghostComponent gc = obj as ghostComponent;
                if (!pakController.Instance.dead)
                {
                    switch (gc.AIType)
                    {
                        case GhostBehavior.Aggro:
                            return OutOfPenGoLeft;

                        case GhostBehavior.Foolish:
                            return InPenHolding;

                        case GhostBehavior.Shy:
                            return InPenHolding;

                        case GhostBehavior.Tricky:
                            return InPenComingOut;

                    }
                }
                return null;

            }
            public override void update(float dt, ghostComponent gc)
            {

            }
        }
        /// <summary>
        /// When the ghost is in the starting pen
        /// </summary>
        protected class InPenHoldingState : GhostAIState
        {
            /// <summary>
            /// Marks the ghost as in the pen and starts the bob moving in negative Y.
            /// </summary>
            public override void Enter(IFSMObject obj)
            {
                ghostComponent gc = obj as ghostComponent;
                gc.inPen = true;
                gc.SceneObject.Physics.Velocity = new Vector2(0f, -10f);

            }
            /// <summary>
            /// Bounces around pinkStart.Y by flipping the Y velocity at the bounds. With
            /// pinkStart.Y = 10, a ghost with positive Y velocity turns once Y exceeds 12, and one
            /// with negative Y velocity turns once Y drops below 8.
            /// </summary>
            public override void update(float dt, ghostComponent gc)
            {
                if (gc.SceneObject.Physics.Velocity.Y > 0)
                {
                    if (gc.SceneObject.Position.Y > pinkStart.Y + gc.verticalStartBuffer.Y)
                        gc.SceneObject.Physics.Velocity *= new Vector2(1f, -1);
                }
                else
                {
                    if (gc.SceneObject.Position.Y < pinkStart.Y - gc.verticalStartBuffer.Y)
                        gc.SceneObject.Physics.Velocity *= new Vector2(1f, -1);
                }
                // Keeps the pen shell in step with FrightTime, since this state never enters the
                // frightened states.
                checkCap(gc);

            }
            /// <summary>
            /// Tricky leaves at once. Shy and Foolish start lining up when FoodOrganizer's count
            /// drops below their level threshold; on level 1 that means below 210 for Shy and below
            /// 150 for Foolish. Aggro stays in this state.
            /// </summary>
            public override string Execute(IFSMObject obj)
            {
                ghostComponent gc = obj as ghostComponent;
                if (gc._aiType == ghostComponent.GhostBehavior.Tricky)
                    return InPenComingOut;
                if (gc._aiType == GhostBehavior.Shy)
                {
                    if (FoodOrganizer.Instance.FoodCount() < getDefinition().cyanShyExitAt)
                        return InPenAlligningMiddle;
                }
                else if (gc._aiType == ghostComponent.GhostBehavior.Foolish)
                {
                    if (FoodOrganizer.Instance.FoodCount() < getDefinition().orangeFoolishExitAt)
                        return InPenAlligningMiddle;
                }
                return null;
            }
        }
        /// <summary>
        /// When the cyan and foolish ghosts are aligning in the middle of the pin
        /// </summary>
        protected class InPenAllingingMiddleState : GhostAIState
        {
            /// <summary>
            /// Moves horizontally toward penExit.X: right if the exit lies to the right, otherwise
            /// left (including when already level with it).
            /// </summary>
            public override void Enter(IFSMObject obj)
            {
                ghostComponent gc = obj as ghostComponent;
                if(gc.penExit.X>gc.SceneObject.Position.X)
                {      
                 gc.SceneObject.Physics.Velocity = new Vector2(10f, 0f);
                }
           
                else
                {
                    gc.SceneObject.Physics.Velocity = new Vector2(-10f, 0);
                }
                base.Enter(obj);
            }
            /// <summary>
            /// When the ghost passes penExit.X, it is snapped onto that X and set moving in
            /// negative Y.
            /// </summary>
            public override void update(float dt, ghostComponent gc)
            {
                if (gc.SceneObject.Physics.Velocity.X > 0)
                {
                    if (gc.SceneObject.Position.X > gc.penExit.X)
                    {
                        gc.SceneObject.Position = new Vector2(gc.penExit.X, gc.SceneObject.Position.Y);
                        gc.SceneObject.Physics.Velocity = new Vector2(0f, -10f);
                    }
                }
                else
                {
                    if (gc.SceneObject.Position.X < gc.penExit.X)
                    {
                        gc.SceneObject.Position = new Vector2(gc.penExit.X, gc.SceneObject.Position.Y);
                        gc.SceneObject.Physics.Velocity = new Vector2(0f, -10f);
                    }
                }
                checkCap(gc);
            }
            /// <summary>
            /// Shy and Foolish move on once horizontal motion has stopped (|X velocity| &lt; 1),
            /// which happens after update has snapped them onto the exit column.
            /// </summary>
            public override string Execute(IFSMObject obj)
            {
                ghostComponent gc = obj as ghostComponent;
                if (gc._aiType == ghostComponent.GhostBehavior.Tricky)
                    return InPenComingOut;
                if (gc._aiType == GhostBehavior.Shy)
                {
                    if (Math.Abs(gc.SceneObject.Physics.Velocity.X) < 1f)
                        return ghostComponent.InPenComingOut;
                }
                else if (gc._aiType == ghostComponent.GhostBehavior.Foolish)
                {
                    if (Math.Abs(gc.SceneObject.Physics.Velocity.X) < 1f)
                        return ghostComponent.InPenComingOut;
                }
                return null;
            }
        }
        /// <summary>
        /// When the ghost has to move vertically out of the pen
        /// </summary>
        protected class InPenComingOutState : GhostAIState
        {
            /// <summary>
            /// Moves in negative Y toward penExit. The ghost still counts as in the pen, so
            /// collision and reversal stay off during the climb.
            /// </summary>
            public override void Enter(IFSMObject obj)
            {
                ghostComponent gc = obj as ghostComponent;
                gc.SceneObject.Physics.Velocity = new Vector2(0f, -10f);
                gc.inPen = true;
                base.Enter(obj);
            }
            /// <summary>
            /// Once Y is below penExit.Y, the ghost is placed exactly on penExit and stopped.
            /// </summary>
            public override void update(float dt, ghostComponent gc)
            {
                if (gc.SceneObject.Position.Y < gc.penExit.Y)
                {
                    gc.SceneObject.Position = gc.penExit;
                    gc.SceneObject.Physics.Velocity = new Vector2(0f, 0f);
                }
                checkCap(gc);
            }
            /// <summary>
            /// Hands over to OutOfPenGoLeft once the ghost is at or above penExit.Y.
            /// </summary>
            public override string Execute(IFSMObject obj)
            {
                ghostComponent gc = obj as ghostComponent;
                if (gc.SceneObject.Position.Y <= gc.penExit.Y)
                {

                    return OutOfPenGoLeft;
                }
                return null;
            }
            /// <summary>
            /// Aligns Y with the closest tile's world Y, so the tile-based movement that follows
            /// starts on a row.
            /// </summary>
            public override void Exit(IFSMObject obj)
            {
                ghostComponent gc = obj as ghostComponent;
                T2DTileObject temp = MapComponent.Instance.getClosestTile(gc.SceneObject.Position);
                gc.SceneObject.Position = new Vector2(gc.SceneObject.Position.X, temp.GetWorldPosition(MapComponent.Instance.OurLayer).Y);
                base.Exit(obj);
            }
        }
        /// <summary>
        /// When the eyes of an eaten ghost go down into the pen
        /// </summary>
        protected class GoingIntoPenState : GhostAIState
        {
            /// <summary>
            /// Eyes move in positive Y, from penExit down into the pen.
            /// </summary>
            public override void Enter(IFSMObject obj)
            {
                ghostComponent gc = obj as ghostComponent;
                gc.SceneObject.Physics.Velocity = new Vector2(0f, 10f);
                base.Enter(obj);
            }
            /// <summary>
            /// Once past pinkStart.Y, the ghost is placed at pinkStart, stopped and marked as in
            /// the pen. Execute turns that into InPenComingOut, so the restored ghost climbs
            /// straight back out.
            /// </summary>
            public override void update(float dt, ghostComponent gc)
            {
                if (gc.SceneObject.Position.Y > pinkStart.Y)
                {
                    gc.SceneObject.Position = pinkStart;
                    gc.SceneObject.Physics.Velocity = new Vector2(0f, 0f);
                    gc.inPen = true;
                }
                checkCap(gc);
            }
            public override string Execute(IFSMObject obj)
            {
                ghostComponent gc = obj as ghostComponent;
                if (gc.inPen)
                    return InPenComingOut;
                return null;
            }
            /// <summary>
            /// Shows the body again, hidden since EatenState.Enter.
            /// </summary>
            public override void Exit(IFSMObject obj)
            {
                ghostComponent gc = obj as ghostComponent;
                gc.SceneObject.Visible = true;
                base.Exit(obj);
            }
        }
        /// <summary>
        /// When the ghost is running left to the tunnel
        /// </summary>
        protected class OutOfPenGoLeftState : GhostAIState
        {
            /// <summary>
            /// Starts maze movement from fixed grid tile (14, 14) toward (13, 14) on its left, with
            /// Y aligned to that row, so the next state begins with valid CurrentTile and
            /// TargetTile.
            /// </summary>
            public override void Enter(IFSMObject obj)
            {
                ghostComponent gc = obj as ghostComponent;
                gc.SceneObject.Physics.Velocity = new Vector2(-10f, 0f);
                gc.CurrentTile = MapComponent.Instance.OurLayer.GetTileByGridCoords(14, 14);
                gc.TargetTile = MapComponent.Instance.OurLayer.GetTileByGridCoords(13, 14);
                gc.SceneObject.Position = new Vector2(gc.SceneObject.Position.X, gc.CurrentTile.GetWorldPosition(MapComponent.Instance.OurLayer).Y);
                base.Enter(obj);
            }
            public override void update(float dt, ghostComponent gc)
            {
                base.update(dt, gc);
				checkCap(gc);
            }

            /// <summary>
            /// Always names a next state for the four behaviours, so the ghost only passes through
            /// here. A fright begun in the pen continues as BlinkMode or BlueMode (checked in that
            /// order); otherwise the ghost goes to its chase state, whose own Execute switches to
            /// scatter if scatterTime is positive.
            /// </summary>
            public override string Execute(IFSMObject obj)
            {
				ghostComponent gc = obj as ghostComponent;
				if(gc.BlinkCapOn)
					return BlinkMode;
				if(gc.BlueCapOn)
					return BlueModeState;
                switch (gc.AIType)
                {
                    case GhostBehavior.Tricky:
                        return PinkyTrickyChaseState;
                    case GhostBehavior.Foolish:
                        return OrangeFoolishChaseState;
                    case GhostBehavior.Aggro:
                        return RedAggroChaseState;
                    case GhostBehavior.Shy:
                        return CyanShyChaseState;
                    default:
                        return null;
                }
            }
        }
        /// <summary>
        /// Prototype class for all the scatter states
        /// </summary>
        protected class GhostScatterState : GhostAIState
        {
			/// <summary>
			/// Same per-tick passing flag and candidate list as FrightenedState, filled by update
			/// for the subclass update in that tick.
			/// </summary>
			protected bool past = false;
			protected List<Vector2> legalTargetSquares = new List<Vector2>();
            /// <summary>
            /// Marks the ghost as outside the pen and queues a reversal only when arriving from a
            /// chase state, so leaving a frightened state adds no extra turn.
            /// </summary>
            public override void Enter(IFSMObject obj)
            {
				ghostComponent gc = obj as ghostComponent;
                gc.inPen = false;
				if(gc.PreviousState!=null && gc.PreviousState is GhostChaseState)
				       gc.ReversalInQueue = true;
            }
            
			/// <summary>
			/// Same tunnel-end warp as FrightenedState.setToWarp: X ≤ 0 reappears on the right
			/// aiming left, and X ≥ 27 reappears on the left aiming right.
			/// </summary>
			protected void setToWarp(ghostComponent gc)
			{
				gc.SceneObject.Physics.Velocity.Normalize();
				if(gc.TargetTile.GridPosition.X <= 0)
				{
					gc.SceneObject.Position = warpZone.WarpZoneRightPosition;
					gc.CurrentTile = MapComponent.Instance.getClosestTile(gc.SceneObject.Position);
                    gc.TargetTile = MapComponent.Instance.OurLayer.GetTileByGridCoords(gc.CurrentTile.GridPosition.X - 1, gc.CurrentTile.GridPosition.Y);
				}
				else if (gc.TargetTile.GridPosition.X >= 27)
				{
					gc.SceneObject.Position = warpZone.WarpZoneLeftPosition;
					gc.CurrentTile = MapComponent.Instance.getClosestTile(gc.SceneObject.Position);
					gc.TargetTile = MapComponent.Instance.OurLayer.GetTileByGridCoords(gc.CurrentTile.GridPosition.X + 1, gc.CurrentTile.GridPosition.Y);
				}
				if(gc.AIType == GhostBehavior.Aggro)
					ghostComponent.BlinkysTile = gc.TargetTile;
			}
            /// <summary>
            /// Same passing test and candidate search as FrightenedState.update, except that a move
            /// up into a square that blindAlley.isBlindAlley reports is not a candidate.
            /// </summary>
            public override void update(float dt, ghostComponent gc)
            {
                Vector2 targetPosition;
                targetPosition = gc.TargetTile.GetWorldPosition(MapComponent.Instance.OurLayer);
				Vector2 incomingDir;
				Vector2 outgoingDir;
				incomingDir = gc.SceneObject.Position - targetPosition;
				incomingDir.Normalize();
				outgoingDir = gc.SceneObject.Physics.Velocity;
				outgoingDir.Normalize();
				past=false;
				if (Epsilon.VectorIsZero(outgoingDir - incomingDir))
					past = true;
                if(past)
                {
					bool Up=false;
					bool Down=false;
					bool Left=false;
					bool Right=false;
                    gc.SceneObject.Position = gc.TargetTile.GetWorldPosition(MapComponent.Instance.OurLayer);
					
					//The Vector2's don't cross outside of the legal path locations
					legalTargetSquares.Clear();
					
					//Check Right
					if(entireMap.Instance.isLegalSquare(gc.TargetTile.GridPosition.X+1, gc.TargetTile.GridPosition.Y))
					{
					if (!Epsilon.VectorIsZero(outgoingDir + new Vector2(1,0)))
                            Right = true;
					}
					//Check Left
					if(entireMap.Instance.isLegalSquare(gc.TargetTile.GridPosition.X-1, gc.TargetTile.GridPosition.Y))
					{
					
					if (!Epsilon.VectorIsZero(outgoingDir + new Vector2(-1,0)))
                            Left = true;
					}
					//Check up
					if(entireMap.Instance.isLegalSquare(gc.TargetTile.GridPosition.X, gc.TargetTile.GridPosition.Y-1) && !blindAlley.isBlindAlley(new Point(gc.TargetTile.GridPosition.X ,gc.TargetTile.GridPosition.Y-1)) && !Epsilon.VectorIsZero(outgoingDir + new Vector2(0,-1)))
                        Up = true;
					
					//Check down
					if(entireMap.Instance.isLegalSquare(gc.TargetTile.GridPosition.X, gc.TargetTile.GridPosition.Y+1))
					{
					
					if (!Epsilon.VectorIsZero(outgoingDir + new Vector2(0,1)))
                            Down = true;
					}
					if(Right)
						legalTargetSquares.Add(new Vector2(gc.TargetTile.GridPosition.X + 1, gc.TargetTile.GridPosition.Y));
					if(Left)
						legalTargetSquares.Add(new Vector2(gc.TargetTile.GridPosition.X - 1, gc.TargetTile.GridPosition.Y));
					if(Up)
						legalTargetSquares.Add(new Vector2(gc.TargetTile.GridPosition.X, gc.TargetTile.GridPosition.Y-1));
					if(Down)
						legalTargetSquares.Add(new Vector2(gc.TargetTile.GridPosition.X, gc.TargetTile.GridPosition.Y+1));
                }
            }
        }
        /// <summary>
        /// Prototype class for all chase states
        /// </summary>
        protected class GhostChaseState : GhostAIState
        {
			protected bool past = false;
			protected List<Vector2> legalTargetSquares = new List<Vector2>();
            /// <summary>
            /// A reversal is queued only when coming from a scatter state.
            /// </summary>
            public override void Enter(IFSMObject obj)
            {
				ghostComponent gc = obj as ghostComponent;
                gc.inPen = false;
				if(gc.PreviousState!=null && gc.PreviousState is GhostScatterState)
				{
				       gc.ReversalInQueue = true;
                    		}
            }
            
            protected void setToWarp(ghostComponent gc)
            {
                gc.SceneObject.Physics.Velocity.Normalize();
                if (gc.TargetTile.GridPosition.X <= 0)
                {
                    gc.SceneObject.Position = warpZone.WarpZoneRightPosition;
                    gc.CurrentTile = MapComponent.Instance.getClosestTile(gc.SceneObject.Position);
                    gc.TargetTile = MapComponent.Instance.OurLayer.GetTileByGridCoords(gc.CurrentTile.GridPosition.X - 1, gc.CurrentTile.GridPosition.Y);
                }
                else if (gc.TargetTile.GridPosition.X >= 27)
                {
                    gc.SceneObject.Position = warpZone.WarpZoneLeftPosition;
                    gc.CurrentTile = MapComponent.Instance.getClosestTile(gc.SceneObject.Position);
                    gc.TargetTile = MapComponent.Instance.OurLayer.GetTileByGridCoords(gc.CurrentTile.GridPosition.X + 1, gc.CurrentTile.GridPosition.Y);
                }
                if (gc.AIType == GhostBehavior.Aggro)
                    ghostComponent.BlinkysTile = gc.TargetTile;
            }
			/// <summary>
			/// Shared by all chase states: detects passing TargetTile, snaps to it, and lists the
			/// legal neighbours that are not reverse moves and not upward into blind-alley squares.
			/// Subclasses then choose among them.
			/// </summary>
			public override void update(float dt, ghostComponent gc)
            {
                Vector2 targetPosition;
                targetPosition = gc.TargetTile.GetWorldPosition(MapComponent.Instance.OurLayer);
				Vector2 incomingDir;
				Vector2 outgoingDir;
				incomingDir = gc.SceneObject.Position - targetPosition;
				incomingDir.Normalize();
				outgoingDir = gc.SceneObject.Physics.Velocity;
				outgoingDir.Normalize();
				past=false;
				if (Epsilon.VectorIsZero(outgoingDir - incomingDir))
					past = true;
                if(past)
                {
					bool Up=false;
					bool Down=false;
					bool Left=false;
					bool Right=false;
                    gc.SceneObject.Position = gc.TargetTile.GetWorldPosition(MapComponent.Instance.OurLayer);
					
					//The Vector2's don't cross outside of the legal path locations
					legalTargetSquares.Clear();
					
					//Check Right
					if(entireMap.Instance.isLegalSquare(gc.TargetTile.GridPosition.X+1, gc.TargetTile.GridPosition.Y))
					{
					if (!Epsilon.VectorIsZero(outgoingDir + new Vector2(1,0)))
                            Right = true;
					}
					//Check Left
					if(entireMap.Instance.isLegalSquare(gc.TargetTile.GridPosition.X-1, gc.TargetTile.GridPosition.Y))
					{
					
					if (!Epsilon.VectorIsZero(outgoingDir + new Vector2(-1,0)))
                            Left = true;
					}
					//Check up
					if(entireMap.Instance.isLegalSquare(gc.TargetTile.GridPosition.X, gc.TargetTile.GridPosition.Y-1) && 
					   !blindAlley.isBlindAlley(new Point(gc.TargetTile.GridPosition.X ,gc.TargetTile.GridPosition.Y-1)) && 
					   !Epsilon.VectorIsZero(outgoingDir + new Vector2(0,-1)))
                        Up = true;
					
					//Check down
					if(entireMap.Instance.isLegalSquare(gc.TargetTile.GridPosition.X, gc.TargetTile.GridPosition.Y+1))
					{
					
					if (!Epsilon.VectorIsZero(outgoingDir + new Vector2(0,1)))
                            Down = true;
					}
					if(Right)
						legalTargetSquares.Add(new Vector2(gc.TargetTile.GridPosition.X + 1, gc.TargetTile.GridPosition.Y));
					if(Left)
						legalTargetSquares.Add(new Vector2(gc.TargetTile.GridPosition.X - 1, gc.TargetTile.GridPosition.Y));
					if(Up)
						legalTargetSquares.Add(new Vector2(gc.TargetTile.GridPosition.X, gc.TargetTile.GridPosition.Y-1));
					if(Down)
						legalTargetSquares.Add(new Vector2(gc.TargetTile.GridPosition.X, gc.TargetTile.GridPosition.Y+1));
                }
            }
        }
        /// <summary>
        /// Class for Pinky's chase state
        /// </summary>
        protected class PinkyTrickyChase : GhostChaseState
        {
            /// <summary>
            /// Targets a point three tiles ahead of the player, along the direction from
            /// VectorFromAngle of the player's rotation plus 90 degrees, and takes the candidate
            /// nearest that point.
            /// </summary>
            public override void update(float dt, ghostComponent gc)
            {
                base.update(dt, gc);
                if(past)
                {
                    Vector2 PacDirection = pakController.Instance.SceneObject.Physics.Velocity;
                    if (Epsilon.VectorIsZero(PacDirection))
                        PacDirection = new Vector2(1,0);
                    Vector2 PacRotation = T2DVectorUtil.VectorFromAngle(pakController.Instance.SceneObject.Rotation+90f);
					PacRotation.Normalize();
					PacDirection.Normalize();
                    PacDirection *= 3f;
					PacRotation *= 3f;
                    // For example, if VectorFromAngle gives (0, -1) and the player stands on tile
                    // (10, 20), the target becomes (10, 17).
                    Vector2 playerPos = new Vector2(pakController.Instance.CurrentTile.GridPosition.X + PacRotation.X, pakController.Instance.CurrentTile.GridPosition.Y + PacRotation.Y);
                    Vector2 bestSquare = Vector2.Zero;

                    foreach (Vector2 v in legalTargetSquares)
                    {
                        if (bestSquare == Vector2.Zero)
                            bestSquare = v;
						Vector2 bestOffset=bestSquare-playerPos;
                        if (bestOffset.Length() > (v - playerPos).Length())
                            bestSquare = v;
                    }
					if (legalTargetSquares.Count <= 0)
                	{
                	    setToWarp(gc);
                	    return;
                	}
					T2DTileObject reachedTile = gc.TargetTile;
					gc.CurrentTile=reachedTile;
					gc.TargetTile = MapComponent.Instance.getTileByGridCoord((int)bestSquare.X, (int)bestSquare.Y);
					if(gc.TargetTile==null)
						gc.TargetTile = MapComponent.Instance.getTileByGridCoord((int)bestSquare.X, (int)bestSquare.Y);
					Vector2 newDir = new Vector2(gc.TargetTile.GridPosition.X-reachedTile.GridPosition.X ,gc.TargetTile.GridPosition.Y-reachedTile.GridPosition.Y);
					newDir.Normalize();
					newDir*=10f;
					gc.SceneObject.Physics.Velocity=newDir;
                }
            }

            /// <summary>
            /// Any positive shared scatterTime moves the ghost to scatter.
            /// </summary>
            public override string Execute(IFSMObject obj)
            {
                if (ghostComponent.scatterTime > 0f)
                    return PinkyTrickyScatterState;
                return null;
            }
        }
        /// <summary>
        /// Class for Pinky's scatter state
        /// </summary>
        protected class PinkyTrickyScatter : GhostScatterState
        {
            public override void Enter(IFSMObject obj)
            {
                base.Enter(obj);
            }
            /// <summary>
            /// Steers toward pinkScatter by choosing the candidate square nearest it.
            /// </summary>
            public override void update(float dt, ghostComponent gc)
            {
                base.update(dt, gc);
                if(past)
                {
                    Vector2 bestSquare = Vector2.Zero;

                    foreach (Vector2 v in legalTargetSquares)
                    {
                        if (bestSquare == Vector2.Zero)
                            bestSquare = v;
                        Vector2 bestOffset = bestSquare - gc.pinkScatter;
                        if (bestOffset.Length() > (v - gc.pinkScatter).Length())
                            bestSquare = v;
                    }
					if (legalTargetSquares.Count <= 0)
                	{
                	    setToWarp(gc);
                	    return;
                	}
					T2DTileObject reachedTile = gc.TargetTile;
					gc.CurrentTile=reachedTile;
					gc.TargetTile = MapComponent.Instance.getTileByGridCoord((int)bestSquare.X, (int)bestSquare.Y);
					if(gc.TargetTile==null)
						gc.TargetTile = MapComponent.Instance.getTileByGridCoord((int)bestSquare.X, (int)bestSquare.Y);
					Vector2 newDir = new Vector2(gc.TargetTile.GridPosition.X-reachedTile.GridPosition.X ,gc.TargetTile.GridPosition.Y-reachedTile.GridPosition.Y);
					newDir.Normalize();
					newDir*=10f;
					gc.SceneObject.Physics.Velocity=newDir;
                }
            }

            /// <summary>
            /// Returns to chase once scatterTime is negative; exactly 0 leaves the ghost where it
            /// is.
            /// </summary>
            public override string Execute(IFSMObject obj)
            {
                if (ghostComponent.scatterTime < 0f)
                    return PinkyTrickyChaseState;
                return null;
            }
        }
        /// <summary>
        /// Class for Red's chase state that chases down Pac-Man
        /// </summary>
        protected class RedAggroChase : GhostChaseState
        {
            /// <summary>
            /// Targets the player's current tile directly. Example: at (13, 14) heading left with
            /// the player at (5, 5), left (12, 14) is √130 ≈ 11.40 away and up (13, 13) is √128 ≈
            /// 11.31 away, so the ghost turns up if that square is a candidate.
            /// </summary>
            public override void update(float dt, ghostComponent gc)
            {
                base.update(dt, gc);
                if(past)
                {
                    Vector2 playerPos = new Vector2(pakController.Instance.CurrentTile.GridPosition.X, pakController.Instance.CurrentTile.GridPosition.Y);
                    Vector2 bestSquare = Vector2.Zero;

                    foreach (Vector2 v in legalTargetSquares)
                    {
                        if (bestSquare == Vector2.Zero)
                            bestSquare = v;
                        Vector2 bestOffset = (bestSquare - playerPos);
                        if (bestOffset.Length() > (v - playerPos).Length())
                            bestSquare = v;
                    }
					if (legalTargetSquares.Count <= 0)
                	{
                	    setToWarp(gc);
                	    return;
                	}
					T2DTileObject reachedTile = gc.TargetTile;
					gc.CurrentTile=reachedTile;
					gc.TargetTile = MapComponent.Instance.getTileByGridCoord((int)bestSquare.X, (int)bestSquare.Y);
					if(gc.TargetTile==null)
						gc.TargetTile = MapComponent.Instance.getTileByGridCoord((int)bestSquare.X, (int)bestSquare.Y);
					Vector2 newDir = new Vector2(gc.TargetTile.GridPosition.X-reachedTile.GridPosition.X ,gc.TargetTile.GridPosition.Y-reachedTile.GridPosition.Y);
					newDir.Normalize();
					newDir*=10f;
					gc.SceneObject.Physics.Velocity=newDir;
                }

            }
            /// <summary>
            /// Leaves for scatter as soon as the shared scatterTime is positive.
            /// </summary>
            public override string Execute(IFSMObject obj)
			{
				if (ghostComponent.scatterTime > 0f)
                		return RedAggroScatterState;
				
				return null;
			}
        }
        //Class for Red's scatter state
        protected class RedAggroScatter : GhostScatterState
        {
            /// <summary>
            /// Steers toward redScatter by choosing the candidate square nearest it.
            /// </summary>
            public override void update(float dt, ghostComponent gc)
            {
                base.update(dt, gc);
                if(past)
                {
                    Vector2 bestSquare = Vector2.Zero;

                    foreach (Vector2 v in legalTargetSquares)
                    {
                        if (bestSquare == Vector2.Zero)
                            bestSquare = v;
                        Vector2 bestOffset = bestSquare - gc.redScatter;
                        if (bestOffset.Length() > (v - gc.redScatter).Length())
                            bestSquare = v;
                    }
					if (legalTargetSquares.Count <= 0)
                	{
                	    setToWarp(gc);
                	    return;
                	}
					T2DTileObject reachedTile = gc.TargetTile;
					gc.CurrentTile=reachedTile;
					gc.TargetTile = MapComponent.Instance.getTileByGridCoord((int)bestSquare.X, (int)bestSquare.Y);
					if(gc.TargetTile==null)
						gc.TargetTile = MapComponent.Instance.getTileByGridCoord((int)bestSquare.X, (int)bestSquare.Y);
					Vector2 newDir = new Vector2(gc.TargetTile.GridPosition.X-reachedTile.GridPosition.X ,gc.TargetTile.GridPosition.Y-reachedTile.GridPosition.Y);
					newDir.Normalize();
					newDir*=10f;
					gc.SceneObject.Physics.Velocity=newDir;
                }
            }
            /// <summary>
            /// Returns to chase once scatterTime is negative.
            /// </summary>
            public override string Execute(IFSMObject obj)
            {
                if (ghostComponent.scatterTime < 0f)
                    return RedAggroChaseState;
                return null;
            }
        }
        /// <summary>
        /// Class for Oranges's chase state
        /// He chases down Pac-Man, but if he gets 8 or fewer blocks away,
        /// he runs away
        /// </summary>
        protected class OrangeFoolishChase : GhostChaseState
        {
            /// <summary>
            /// Measures the straight-line tile distance from the ghost's closest tile to the
            /// player's tile. Above 8 it targets BlinkysTile, which must be set by then; at 8 or
            /// less it heads for orangeScatter. Example: ghost (5, 5) and player (12, 10) are √74 ≈
            /// 8.6 apart, so BlinkysTile is the target.
            /// </summary>
            public override void update(float dt, ghostComponent gc)
            {
                base.update(dt, gc);
                if(past)
                {
                    Vector2 ghostPos = new Vector2(MapComponent.Instance.getClosestTile(gc.SceneObject.Position).GridPosition.X, MapComponent.Instance.getClosestTile(gc.SceneObject.Position).GridPosition.Y);
                    Vector2 playerPos = new Vector2(pakController.Instance.CurrentTile.GridPosition.X, pakController.Instance.CurrentTile.GridPosition.Y);
                    Vector2 chaseTarget = Vector2.Zero;
                    if((ghostPos-playerPos).Length()>8f)
                        {

                            chaseTarget = new Vector2(ghostComponent.BlinkysTile.GridPosition.X, ghostComponent.BlinkysTile.GridPosition.Y);
                        }
                        else
                        {
                            chaseTarget = gc.orangeScatter;
                        }

                    Vector2 bestSquare = Vector2.Zero;

                    foreach (Vector2 v in legalTargetSquares)
                    {
                        if (bestSquare == Vector2.Zero)
                            bestSquare = v;
                        Vector2 bestOffset = bestSquare - chaseTarget;
                        if (bestOffset.Length() > (v - chaseTarget).Length())
                            bestSquare = v;
                    }
					
					if (legalTargetSquares.Count <= 0)
                	{
                	    setToWarp(gc);
                	    return;
                	}
					T2DTileObject reachedTile = gc.TargetTile;
					gc.CurrentTile=reachedTile;
					gc.TargetTile = MapComponent.Instance.getTileByGridCoord((int)bestSquare.X, (int)bestSquare.Y);
					if(gc.TargetTile==null)
						gc.TargetTile = MapComponent.Instance.getTileByGridCoord((int)bestSquare.X, (int)bestSquare.Y);
					Vector2 newDir = new Vector2(gc.TargetTile.GridPosition.X-reachedTile.GridPosition.X ,gc.TargetTile.GridPosition.Y-reachedTile.GridPosition.Y);
					newDir.Normalize();
					newDir*=10f;
					gc.SceneObject.Physics.Velocity=newDir;
                }
            }

            /// <summary>
            /// Leaves for scatter as soon as scatterTime is positive.
            /// </summary>
            public override string Execute(IFSMObject obj)
            {
                if (ghostComponent.scatterTime > 0f)
                    return OrangeFoolishScatterState;
                return null;
            }
        }
        /// <summary>
        /// Class for orange's scatter state
        /// </summary>
        protected class OrangeFoolishScatter : GhostScatterState
        {
            /// <summary>
            /// Steers toward orangeScatter by choosing the candidate square nearest it.
            /// </summary>
            public override void update(float dt, ghostComponent gc)
            {
                base.update(dt, gc);
                if(past)
                {
                    Vector2 bestSquare = Vector2.Zero;

                    foreach (Vector2 v in legalTargetSquares)
                    {
                        if (bestSquare == Vector2.Zero)
                            bestSquare = v;
                        Vector2 bestOffset = bestSquare - gc.orangeScatter;
                        if (bestOffset.Length() > (v - gc.orangeScatter).Length())
                            bestSquare = v;
                    }
					if (legalTargetSquares.Count <= 0)
                	{
                	    setToWarp(gc);
                	    return;
                	}
					T2DTileObject reachedTile = gc.TargetTile;
					gc.CurrentTile=reachedTile;
					gc.TargetTile = MapComponent.Instance.getTileByGridCoord((int)bestSquare.X, (int)bestSquare.Y);
					if(gc.TargetTile==null)
						gc.TargetTile = MapComponent.Instance.getTileByGridCoord((int)bestSquare.X, (int)bestSquare.Y);
					Vector2 newDir = new Vector2(gc.TargetTile.GridPosition.X-reachedTile.GridPosition.X ,gc.TargetTile.GridPosition.Y-reachedTile.GridPosition.Y);
					newDir.Normalize();
					newDir*=10f;
					gc.SceneObject.Physics.Velocity=newDir;
                }
            }
            /// <summary>
            /// Returns to chase once scatterTime is negative.
            /// </summary>
            public override string Execute(IFSMObject obj)
            {
                if (ghostComponent.scatterTime < 0f)
                    return OrangeFoolishChaseState;
                return null;
            }
        }
        /// <summary>
        /// Class for Cyan's chase state
        /// </summary>
        protected class CyanShyChase : GhostChaseState
        {
            /// <summary>
            /// Does nothing, not even the passing test, until the Aggro ghost has published
            /// BlinkysTile; meanwhile the ghost keeps its current velocity.
            /// </summary>
            public override void update(float dt, ghostComponent gc)
            {
                if (ghostComponent.BlinkysTile == null)
                    return;
                base.update(dt, gc);
                if(past)
                {
                    Vector2 chaseTarget = Vector2.Zero;
                        
                        // The target is BlinkysTile plus twice the vector from BlinkysTile to a
                        // point two tiles ahead of the player along rotation plus 90 degrees.
                        // Example: BlinkysTile (10, 10) and an ahead point (14, 12) give (4, 2),
                        // doubled to (8, 4), so the target is (18, 14).
                        Vector2 playerRotation = T2DVectorUtil.VectorFromAngle(StarterGame2D.pakController.Instance.SceneObject.Rotation+90f);
						playerRotation.Normalize();
                        playerRotation *= 2f;
                        Vector2 playerAhead = new Vector2(StarterGame2D.pakController.Instance.CurrentTile.GridPosition.X + playerRotation.X, StarterGame2D.pakController.Instance.CurrentTile.GridPosition.Y + playerRotation.Y);
                        Vector2 blinky = new Vector2(ghostComponent.BlinkysTile.GridPosition.X, ghostComponent.BlinkysTile.GridPosition.Y);
                        Vector2 vect = playerAhead - blinky;
						vect*=2f;
                        blinky+=vect;
                        
                        chaseTarget = blinky;

                    Vector2 bestSquare = Vector2.Zero;

                    foreach (Vector2 v in legalTargetSquares)
                    {
                        if (bestSquare == Vector2.Zero)
                            bestSquare = v;
                        Vector2 bestOffset = bestSquare - chaseTarget;
                        if (bestOffset.Length() > (v - chaseTarget).Length())
                            bestSquare = v;
                    }
					if (legalTargetSquares.Count <= 0)
                	{
                	    setToWarp(gc);
                	    return;
                	}
					T2DTileObject reachedTile = gc.TargetTile;
					gc.CurrentTile=reachedTile;
					gc.TargetTile = MapComponent.Instance.getTileByGridCoord((int)bestSquare.X, (int)bestSquare.Y);
					if(gc.TargetTile==null)
						gc.TargetTile = MapComponent.Instance.getTileByGridCoord((int)bestSquare.X, (int)bestSquare.Y);
					Vector2 newDir = new Vector2(gc.TargetTile.GridPosition.X-reachedTile.GridPosition.X ,gc.TargetTile.GridPosition.Y-reachedTile.GridPosition.Y);
					newDir.Normalize();
					newDir*=10f;
					gc.SceneObject.Physics.Velocity=newDir;
                }
            }
            /// <summary>
            /// Leaves for scatter as soon as scatterTime is positive.
            /// </summary>
            public override string Execute(IFSMObject obj)
            {
                if (ghostComponent.scatterTime > 0f)
                    return CyanShyScatterState;
                return null; 
            }
        }
        /// <summary>
        /// Class for Cyan's scatter state
        /// </summary>
        protected class CyanShyScatter : GhostScatterState
        {
            /// <summary>
            /// Steers toward cyanScatter by choosing the candidate square nearest it.
            /// </summary>
            public override void update(float dt, ghostComponent gc)
            {
                base.update(dt, gc);
                if(past)
                {
                    Vector2 bestSquare = Vector2.Zero;

                    foreach (Vector2 v in legalTargetSquares)
                    {
                        if (bestSquare == Vector2.Zero)
                            bestSquare = v;
                        Vector2 bestOffset = bestSquare - gc.cyanScatter;
                        if (bestOffset.Length() > (v - gc.cyanScatter).Length())
                            bestSquare = v;
                    }
					if (legalTargetSquares.Count <= 0)
                	{
                	    setToWarp(gc);
                	    return;
                	}
					T2DTileObject reachedTile = gc.TargetTile;
					gc.CurrentTile=reachedTile;
					gc.TargetTile = MapComponent.Instance.getTileByGridCoord((int)bestSquare.X, (int)bestSquare.Y);
					if(gc.TargetTile==null)
						gc.TargetTile = MapComponent.Instance.getTileByGridCoord((int)bestSquare.X, (int)bestSquare.Y);
					Vector2 newDir = new Vector2(gc.TargetTile.GridPosition.X-reachedTile.GridPosition.X ,gc.TargetTile.GridPosition.Y-reachedTile.GridPosition.Y);
					newDir.Normalize();
					newDir*=10f;
					gc.SceneObject.Physics.Velocity=newDir;
                }
            }
            /// <summary>
            /// Returns to chase once scatterTime is negative.
            /// </summary>
            public override string Execute(IFSMObject obj)
            {
                if (ghostComponent.scatterTime < 0f)
                    return CyanShyChaseState;
                return null;
            }
        }
        
        #region Ghost Specific Stuff
        /// <summary>
        /// Class for states for when a ghost is eaten.
        /// </summary>
        protected class EatenState : GhostAIState
        {
			/// <summary>
			/// Same per-tick passing flag and candidate list as the other moving states, used here
			/// within this state's own update.
			/// </summary>
			protected bool past = false;
			protected List<Vector2> legalTargetSquares = new List<Vector2>();
            /// <summary>
            /// Turns the ghost into eyes: removes any shell, clears both cap flags, hides the body,
            /// shows the eyes and starts the trip to penExit.
            /// </summary>
            public override void Enter(IFSMObject obj)
            {
				ghostComponent gc = obj as ghostComponent;
				if(gc.FightenedShell!=null)
                            gc.FightenedShell.MarkForDelete = true;
				gc.BlinkCapOn = false;
				gc.BlueCapOn = false;
				gc.SceneObject.Visible=false;
				gc._eyes.Visible=true;
				gc.eyesHeadingToExit = true;
				base.Enter(obj);
            }
            /// <summary>
            /// Same tunnel-end warp as the other states, so the eyes can also use the tunnel on
            /// their way back.
            /// </summary>
            protected void setToWarp(ghostComponent gc)
            {
                gc.SceneObject.Physics.Velocity.Normalize();
                if (gc.TargetTile.GridPosition.X <= 0)
                {
                    gc.SceneObject.Position = warpZone.WarpZoneRightPosition;
                    gc.CurrentTile = MapComponent.Instance.getClosestTile(gc.SceneObject.Position);
                    gc.TargetTile = MapComponent.Instance.OurLayer.GetTileByGridCoords(gc.CurrentTile.GridPosition.X - 1, gc.CurrentTile.GridPosition.Y);
                }
                else if (gc.TargetTile.GridPosition.X >= 27)
                {
                    gc.SceneObject.Position = warpZone.WarpZoneLeftPosition;
                    gc.CurrentTile = MapComponent.Instance.getClosestTile(gc.SceneObject.Position);
                    gc.TargetTile = MapComponent.Instance.OurLayer.GetTileByGridCoords(gc.CurrentTile.GridPosition.X + 1, gc.CurrentTile.GridPosition.Y);
                }
                if (gc.AIType == GhostBehavior.Aggro)
                    ghostComponent.BlinkysTile = gc.TargetTile;
            }
            /// <summary>
            /// Moves to HeadedIntoPen once update has cleared eyesHeadingToExit near penExit.
            /// </summary>
            public override string Execute(IFSMObject obj)
            {
				ghostComponent gc = obj as ghostComponent;
                if(!gc.eyesHeadingToExit)
                return HeadedIntoPen;
				return null;
            }
            /// <summary>
            /// Arrival means being within a world distance of 0.5 from penExit, and it is checked
            /// before anything else. Otherwise the eyes navigate like the chase states, without the
            /// blind-alley rule, toward the grid square of the tile closest to penExit, taking the
            /// nearest candidate.
            /// </summary>
            public override void update(float dt, ghostComponent gc)
            {
                Vector2 toPenExit = gc.SceneObject.Position - gc.penExit;
                if(toPenExit.Length()<0.5f)
                {
                    gc.eyesHeadingToExit = false;
                    return;
                }
				if(gc.TargetTile==null)
					return;

                Vector2 targetPosition;
                targetPosition = gc.TargetTile.GetWorldPosition(MapComponent.Instance.OurLayer);
				Vector2 incomingDir;
				Vector2 outgoingDir;
				incomingDir = gc.SceneObject.Position - targetPosition;
				incomingDir.Normalize();
				outgoingDir = gc.SceneObject.Physics.Velocity;
				outgoingDir.Normalize();
				past=false;
				if (Epsilon.VectorIsZero(outgoingDir - incomingDir))
					past = true;
                if(past)
                {
					bool Up=false;
					bool Down=false;
					bool Left=false;
					bool Right=false;
                    gc.SceneObject.Position = gc.TargetTile.GetWorldPosition(MapComponent.Instance.OurLayer);
					
					//The Vector2's don't cross outside of the legal path locations
					legalTargetSquares.Clear();
					
					//Check Right
					if(entireMap.Instance.isLegalSquare(gc.TargetTile.GridPosition.X+1, gc.TargetTile.GridPosition.Y))
					{
					if (!Epsilon.VectorIsZero(outgoingDir + new Vector2(1,0)))
                            Right = true;
					}
					//Check Left
					if(entireMap.Instance.isLegalSquare(gc.TargetTile.GridPosition.X-1, gc.TargetTile.GridPosition.Y))
					{
					
					if (!Epsilon.VectorIsZero(outgoingDir + new Vector2(-1,0)))
                            Left = true;
					}
					//Check up
					if(entireMap.Instance.isLegalSquare(gc.TargetTile.GridPosition.X, gc.TargetTile.GridPosition.Y-1) 
					   && !Epsilon.VectorIsZero(outgoingDir + new Vector2(0,-1)))
                        Up = true;
					
					//Check down
					if(entireMap.Instance.isLegalSquare(gc.TargetTile.GridPosition.X, gc.TargetTile.GridPosition.Y+1))
					{
					
					if (!Epsilon.VectorIsZero(outgoingDir + new Vector2(0,1)))
                            Down = true;
					}
					if(Right)
						legalTargetSquares.Add(new Vector2(gc.TargetTile.GridPosition.X + 1, gc.TargetTile.GridPosition.Y));
					if(Left)
						legalTargetSquares.Add(new Vector2(gc.TargetTile.GridPosition.X - 1, gc.TargetTile.GridPosition.Y));
					if(Up)
						legalTargetSquares.Add(new Vector2(gc.TargetTile.GridPosition.X, gc.TargetTile.GridPosition.Y-1));
					if(Down)
						legalTargetSquares.Add(new Vector2(gc.TargetTile.GridPosition.X, gc.TargetTile.GridPosition.Y+1));
                    // The goal is the grid square of the tile closest to penExit, looked up fresh
                    // at each turn.
                    Vector2 penPos = Vector2.Zero;

                    if (gc.eyesHeadingToExit)
                        penPos = new Vector2(MapComponent.Instance.getClosestTile(gc.penExit)._gridPosition.X, MapComponent.Instance.getClosestTile(gc.penExit)._gridPosition.Y);
                    else
                        return;
                    Vector2 bestSquare = Vector2.Zero;

                    foreach (Vector2 v in legalTargetSquares)
                    {
                        if (bestSquare == Vector2.Zero)
                            bestSquare = v;
                        Vector2 bestOffset = bestSquare - penPos;
                        if (bestOffset.Length() > (v - penPos).Length())
                            bestSquare = v;
                    }
					if (legalTargetSquares.Count <= 0)
                	{
                	    setToWarp(gc);
                	    return;
                	}
					T2DTileObject reachedTile = gc.TargetTile;
					gc.CurrentTile=reachedTile;
					gc.TargetTile = MapComponent.Instance.getTileByGridCoord((int)bestSquare.X, (int)bestSquare.Y);
					if(gc.TargetTile==null)
						gc.TargetTile = MapComponent.Instance.getTileByGridCoord((int)bestSquare.X, (int)bestSquare.Y);
					Vector2 newDir = new Vector2(gc.TargetTile.GridPosition.X-reachedTile.GridPosition.X ,gc.TargetTile.GridPosition.Y-reachedTile.GridPosition.Y);
					newDir.Normalize();
					newDir*=10f;
					gc.SceneObject.Physics.Velocity=newDir;
                }
            }
        }

        /// <summary>
        /// Static, so every ghost shares the Tricky start position. It is also the reference Y for
        /// the pen bob and the point where eyes stop going down. Each registration overwrites it
        /// from the pinkOrigin marker.
        /// </summary>
        protected static Vector2 pinkStart = Vector2.Zero;
        
        #endregion

        public ghostComponent()
        {

        }
        /// <summary>
        /// Refuses owners that are not T2DSceneObjects. Otherwise it hooks the tick callback, reads
        /// the marker positions, decides the pen flag, registers every state and event handler,
        /// enters the first state, and builds the shared level table if it is still empty.
        /// </summary>
        protected override bool _OnRegister(RenveBex.Torque.Core.TorqueObject owner)
		{
			if( !base._OnRegister(owner) || !(owner is T2DSceneObject) )
				return false;

			// process tick needed to calc movement
			ProcessList.Instance.AddTickCallback(owner, this);

            #region Initialize all starting positions
            // Each marker looked up by name must resolve to a T2DSceneObject. The result is cast
            // with as, so any other result becomes null and reading Position on it throws.
            orangeStart = (TorqueObjectDatabase.Instance.FindObject("orangeOrigin") as T2DSceneObject).Position;

            cyanStart = (TorqueObjectDatabase.Instance.FindObject("cyanOrigin") as T2DSceneObject).Position;

            pinkStart = (TorqueObjectDatabase.Instance.FindObject("pinkOrigin") as T2DSceneObject).Position;

            orangeScatter = (TorqueObjectDatabase.Instance.FindObject("orangeScatter") as T2DSceneObject).Position;

            cyanScatter = (TorqueObjectDatabase.Instance.FindObject("cyanScatter") as T2DSceneObject).Position;

            pinkScatter = (TorqueObjectDatabase.Instance.FindObject("pinkScatter") as T2DSceneObject).Position;

            redScatter = (TorqueObjectDatabase.Instance.FindObject("redScatter") as T2DSceneObject).Position;

            penExit = (TorqueObjectDatabase.Instance.FindObject("penExit") as T2DSceneObject).Position;
            shyMarker = TorqueObjectDatabase.Instance.FindObject("shyMarker") as T2DSceneObject;
            _eyes = (owner as T2DSceneObject).GetMountedObject("LinkPoint1") as T2DAnimatedSprite;
            #endregion
			
			
			// Only the Aggro ghost starts outside the pen. The inPen value chosen here decides
			// below whether the first state is InPenHolding or OutOfPenGoLeft.
			if (_aiType == GhostBehavior.Aggro)
			{
				inPen = false;
			}
			else
			{
                SceneObject.Physics.Velocity = new Vector2(0f, -10f);
				inPen = true;
			}
			if (_aiType == GhostBehavior.Tricky)
            {
                SceneObject.Physics.Velocity *= new Vector2(1f, -1f);
            }
		
            // States are registered per component instance under the name constants. Every name an
            // Execute method returns must appear in this list.
            FSM.Instance.RegisterState<InPenHoldingState>(this, InPenHolding);
			FSM.Instance.RegisterState<InPenAllingingMiddleState>(this, InPenAlligningMiddle);
			FSM.Instance.RegisterState<InPenComingOutState>(this, InPenComingOut);
			FSM.Instance.RegisterState<PinkyTrickyChase>(this, PinkyTrickyChaseState);
			FSM.Instance.RegisterState<PinkyTrickyScatter>(this, PinkyTrickyScatterState);
			FSM.Instance.RegisterState<OrangeFoolishChase>(this, OrangeFoolishChaseState);
			FSM.Instance.RegisterState<OrangeFoolishScatter>(this, OrangeFoolishScatterState);
			FSM.Instance.RegisterState<RedAggroChase>(this, RedAggroChaseState);
			FSM.Instance.RegisterState<RedAggroScatter>(this, RedAggroScatterState);
			FSM.Instance.RegisterState<CyanShyChase>(this, CyanShyChaseState);
			FSM.Instance.RegisterState<CyanShyScatter>(this, CyanShyScatterState);
			FSM.Instance.RegisterState<OutOfPenGoLeftState>(this, OutOfPenGoLeft);
			FSM.Instance.RegisterState<PlayerDiedState>(this, PlayerDied);
			FSM.Instance.RegisterState<GamePausedState>(this, GamePaused);
			FSM.Instance.RegisterState<BlueMode>(this, BlueModeState);
			FSM.Instance.RegisterState<BlinkingMode>(this, BlinkMode);
			FSM.Instance.RegisterState<EatenState>(this, Eaten);
			FSM.Instance.RegisterState<GoingIntoPenState>(this, HeadedIntoPen);
			FSM.Instance.RegisterState<LevelBeatState>(this, LevelBeatenState);
            
			// PlayerDied resets through playerDied, LevelBeat through LevelBeat, and
			// ActivateFrightenMode through ateSpecial.
			EventRouter.Instance.add(PlayerDied, new EventRouter.eventDelegate(playerDied));
			EventRouter.Instance.add("LevelBeat", new EventRouter.eventDelegate(LevelBeat));
			EventRouter.Instance.add(ActivateFrightenMode, new EventRouter.eventDelegate(ateSpecial));
            
			// On the very first registration, the first state is entered before the level table is
			// filled. The Enter methods of InPenHoldingState and OutOfPenGoLeftState must
			// therefore not use getDefinition.
			if (_inPen)
				FSM.Instance.SetState(this, InPenHolding);
			else
				FSM.Instance.SetState(this, OutOfPenGoLeft);
			levelScatterDefinition def0;
			// The table is static, so only the first ghost to register builds it. Entries are
			// appended in level order, index 0 for level 1.
			if(Levels.Count<=0)
			{
					def0 = new levelScatterDefinition();
					def0.cyanShyExitAt=210;
					def0.orangeFoolishExitAt=150;
					def0.FrightTime = 6;
					def0.Elroy1DotsLeft = 20;
					def0.Elroy2DotsLeft = 10;
					def0.CurrentFood=Foods.Cherry;
					// Level 1 runs scatter 7, chase 20, scatter 7, chase 20, scatter 5, chase 20,
					// scatter 5, and then a chase countdown of 1000000. Each pair is (nextScatter,
					// scatterTime) for one step.
					def0.Levels.Add(new scatterDefnition(20f,7f));
					def0.Levels.Add(new scatterDefnition(20f,7f));
					def0.Levels.Add(new scatterDefnition(20f,5f));
					def0.Levels.Add(new scatterDefnition(1000000f,5f));
					Levels.Add(def0);
					
					// Level 2 raises the pen thresholds to 241 (Shy) and 190 (Foolish), speeds the
					// ghosts up, and changes the last two steps: the third chase becomes 1033 and
					// the final scatter only 0.03125 long.
					def0 = new levelScatterDefinition();
					def0.cyanShyExitAt=241;
					def0.orangeFoolishExitAt=190;
					def0.CurrentFood=Foods.Strawberry;
					def0.PacManSpeed=0.9f;
					def0.PacDotSpeed=0.79f;
					def0.GhostSpeed=0.85f;
					def0.GhostTunnelSpeed=0.45f;
					def0.Elroy1DotsLeft = 30;
					def0.ElroySpeed=0.9f;
					def0.Elroy2DotsLeft = 15;
					def0.SecondElroySpeed=0.95f;
					def0.FrightSpeed=0.95f;
					def0.FrightDotSpeed=0.83f;
					def0.FrightGhostSpeed=0.55f;
					def0.FrightTime = 5;
					def0.Levels.Add(new scatterDefnition(20f,7f));
					def0.Levels.Add(new scatterDefnition(20f,7f));
					def0.Levels.Add(new scatterDefnition(1033f,5f));
					def0.Levels.Add(new scatterDefnition(1000000f,0.03125f));
					Levels.Add(def0);
					
					// Levels 3 and 4 keep level 2's speeds and steps with both pen thresholds at
					// 241. FrightTime drops to 4 and then 3.
					def0 = new levelScatterDefinition();
					def0.cyanShyExitAt=241;
					def0.orangeFoolishExitAt=241;
					def0.FrightTime = 4;
					def0.Elroy1DotsLeft = 40;
					def0.Elroy2DotsLeft = 20;
					def0.PacManSpeed=0.9f;
					def0.PacDotSpeed=0.79f;
					def0.GhostSpeed=0.85f;
					def0.GhostTunnelSpeed=0.45f;
					def0.ElroySpeed=0.9f;
					def0.SecondElroySpeed=0.95f;
					def0.FrightSpeed=0.95f;
					def0.FrightDotSpeed=0.83f;
					def0.FrightGhostSpeed=0.55f;
					def0.CurrentFood=Foods.Peach;
					def0.Levels.Add(new scatterDefnition(20f,7f));
					def0.Levels.Add(new scatterDefnition(20f,7f));
					def0.Levels.Add(new scatterDefnition(1033f,5f));
					def0.Levels.Add(new scatterDefnition(1000000f,0.03125f));
					Levels.Add(def0);
					
					
					def0 = new levelScatterDefinition();
					def0.cyanShyExitAt=241;
					def0.orangeFoolishExitAt=241;
					def0.FrightTime = 3;
					def0.Elroy1DotsLeft = 40;
					def0.Elroy2DotsLeft = 20;
					def0.PacManSpeed=0.9f;
					def0.PacDotSpeed=0.79f;
					def0.GhostSpeed=0.85f;
					def0.GhostTunnelSpeed=0.45f;
					def0.ElroySpeed=0.9f;
					def0.SecondElroySpeed=0.95f;
					def0.FrightSpeed=0.95f;
					def0.FrightDotSpeed=0.83f;
					def0.FrightGhostSpeed=0.55f;
					def0.CurrentFood=Foods.Peach;
					def0.Levels.Add(new scatterDefnition(20f,7f));
					def0.Levels.Add(new scatterDefnition(20f,7f));
					def0.Levels.Add(new scatterDefnition(1033f,5f));
					def0.Levels.Add(new scatterDefnition(1000000f,0.03125f));
					Levels.Add(def0);
					
					// Level 5 shortens the first two scatters to 5 and raises every speed factor.
					def0 = new levelScatterDefinition();
					def0.FrightTime = 2;
					def0.cyanShyExitAt=241;
					def0.orangeFoolishExitAt=241;
					def0.Elroy1DotsLeft = 40;
					def0.Elroy2DotsLeft = 20;
					def0.PacManSpeed=1f;
					def0.PacDotSpeed=0.87f;
					def0.GhostSpeed=0.95f;
					def0.GhostTunnelSpeed=0.45f;
					def0.ElroySpeed=1f;
					def0.SecondElroySpeed=1.05f;
					def0.FrightSpeed=1f;
					def0.FrightDotSpeed=0.87f;
					def0.FrightGhostSpeed=0.6f;
					def0.CurrentFood=Foods.Apple;
					def0.Levels.Add(new scatterDefnition(20f,5f));
					def0.Levels.Add(new scatterDefnition(20f,5f));
					def0.Levels.Add(new scatterDefnition(1033f,5f));
					def0.Levels.Add(new scatterDefnition(1000000f,0.03125f));
					Levels.Add(def0);
					
					
					// Levels 6 to 21 each copy the previous entry and override only the Elroy dot
					// thresholds, FrightTime and sometimes the food. Their speeds and cycle steps
					// therefore stay those of level 5 until the last entry.
					def0 = new levelScatterDefinition();
					Levels[4].copyTo(def0);
					def0.Elroy1DotsLeft = 50;
					def0.Elroy2DotsLeft = 25;
					def0.FrightTime = 5;
					Levels.Add(def0);
					
					def0 = new levelScatterDefinition();
					Levels[5].copyTo(def0);
					def0.Elroy1DotsLeft = 50;
					def0.Elroy2DotsLeft = 25;
					def0.FrightTime = 2;
					def0.CurrentFood=Foods.Grapes;
					Levels.Add(def0);
					
					
					def0 = new levelScatterDefinition();
					Levels[6].copyTo(def0);
					def0.Elroy1DotsLeft = 50;
					def0.Elroy2DotsLeft = 25;
					def0.FrightTime = 2;
					def0.CurrentFood=Foods.Grapes;
					Levels.Add(def0);
					
					def0 = new levelScatterDefinition();
					Levels[7].copyTo(def0);
					def0.Elroy1DotsLeft = 60;
					def0.Elroy2DotsLeft = 30;
					def0.FrightTime = 1;
					def0.CurrentFood=Foods.Galaxian;
					Levels.Add(def0);
					
					def0 = new levelScatterDefinition();
					Levels[8].copyTo(def0);
					def0.Elroy1DotsLeft = 60;
					def0.Elroy2DotsLeft = 30;
					def0.FrightTime = 5;
					def0.CurrentFood=Foods.Galaxian;
					Levels.Add(def0);
					
					def0 = new levelScatterDefinition();
					Levels[9].copyTo(def0);
					def0.Elroy1DotsLeft = 60;
					def0.Elroy2DotsLeft = 30;
					def0.FrightTime = 2;
					def0.CurrentFood=Foods.Bell;
					Levels.Add(def0);
					
					def0 = new levelScatterDefinition();
					Levels[10].copyTo(def0);
					def0.Elroy1DotsLeft = 80;
					def0.Elroy2DotsLeft = 40;
					def0.FrightTime = 1;
					def0.CurrentFood=Foods.Bell;
					Levels.Add(def0);
					
					def0 = new levelScatterDefinition();
					Levels[11].copyTo(def0);
					def0.Elroy1DotsLeft = 80;
					def0.Elroy2DotsLeft = 40;
					def0.FrightTime = 1;
					def0.CurrentFood=Foods.Key;
					Levels.Add(def0);
					
					def0 = new levelScatterDefinition();
					Levels[12].copyTo(def0);
					def0.Elroy1DotsLeft = 80;
					def0.Elroy2DotsLeft = 40;
					def0.FrightTime = 3;
					def0.CurrentFood=Foods.Key;
					Levels.Add(def0);
					
					def0 = new levelScatterDefinition();
					Levels[13].copyTo(def0);
					def0.Elroy1DotsLeft = 100;
					def0.Elroy2DotsLeft = 50;
					def0.FrightTime = 1;
					def0.CurrentFood=Foods.Key;
					Levels.Add(def0);
					
					def0 = new levelScatterDefinition();
					Levels[14].copyTo(def0);
					def0.Elroy1DotsLeft = 100;
					def0.Elroy2DotsLeft = 50;
					def0.FrightTime = 1;
					def0.CurrentFood=Foods.Key;
					Levels.Add(def0);
					
					def0 = new levelScatterDefinition();
					Levels[15].copyTo(def0);
					def0.Elroy1DotsLeft = 100;
					def0.Elroy2DotsLeft = 50;
					def0.FrightTime = 0;
					def0.CurrentFood=Foods.Key;
					Levels.Add(def0);
					
					def0 = new levelScatterDefinition();
					Levels[16].copyTo(def0);
					def0.Elroy1DotsLeft = 100;
					def0.Elroy2DotsLeft = 50;
					def0.FrightTime = 1;
					def0.CurrentFood=Foods.Key;
					Levels.Add(def0);
					
					def0 = new levelScatterDefinition();
					Levels[17].copyTo(def0);
					def0.Elroy1DotsLeft = 120;
					def0.Elroy2DotsLeft = 60;
					def0.FrightTime = 0;
					def0.CurrentFood=Foods.Key;
					Levels.Add(def0);
					
					def0 = new levelScatterDefinition();
					Levels[18].copyTo(def0);
					def0.Elroy1DotsLeft = 120;
					def0.Elroy2DotsLeft = 60;
					def0.FrightTime = 0;
					def0.CurrentFood=Foods.Key;
					Levels.Add(def0);
					
					// The last entry, used for level 21 and above, also lowers PacDotSpeed to 0.79
					// and PacManSpeed to 0.9 from level 5's 0.87 and 1.
					def0 = new levelScatterDefinition();
					Levels[19].copyTo(def0);
					def0.PacDotSpeed=0.79f;
					def0.PacManSpeed=0.9f;
					Levels.Add(def0);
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

        public override void CopyTo( TorqueComponent obj )
		{
			base.CopyTo(obj);
		}
	}
}
