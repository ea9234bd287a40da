/*
 * Shows a bonus item twice per round and awards its points when the player reaches it. Each tick,
 * unless the player is waiting or dead, it counts down how long the item stays up. It then
 * compares the remaining dot count from FoodOrganizer with two thresholds, and each threshold can
 * show the item once until reset. When the visible item is within 1 unit of the player, it hides,
 * adds its value to the global score, spawns a floating score label cloned from EatenScoreTemplate
 * and plays a sound. _OnRegister fills the value and frame tables and starts ticking, and reset
 * picks the food for the next round.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
//ATG Namespaces
using RenveBex.Torque.Core;
using RenveBex.Torque.Sim;
using RenveBex.Torque.Util;
using RenveBex.Torque.T2D;
using RenveBex.Torque.Platform;
using RenveBex.Torque.MathUtil;
using RenveBex.Torque.GameUtil;
//TalbeRix Namespaces
using TalbeRix.GUI;
//Our Namespaces
using SoltaDex.ghosts;
using StarterGame2D;

namespace SoltaDex.map
{
    [TorqueXmlSchemaType()]
    public class bonusPoints: TorqueComponent, ITickObject, IPauseable
    {
        /// <summary>
        /// Keyed by food; indexing with a _currentFood missing from either table throws
        /// KeyNotFoundException.
        /// </summary>
        protected Dictionary<ghostComponent.Foods, int> FoodValues = new Dictionary<ghostComponent.Foods, int>();
        protected Dictionary<ghostComponent.Foods, uint> FoodFrames = new Dictionary<ghostComponent.Foods, uint>();
        /// <summary>
        /// Thresholds on remaining dots: with 150 left only the first threshold (170) is met; at 60
        /// left the second (70) is met.
        /// </summary>
        private const int secondFoodDotsLeft = 70;
        private const int firstFoodDotsLeft = 170;
        private Boolean madeFood1 = false;
        private Boolean madeFood2 = false;
        /// <summary>
        /// Seconds the item stays visible; zero or less means no countdown is running.
        /// </summary>
        private float _foodDuration = 0;
        private T2DAnimatedSprite _sprite = null;
        private T2DSceneObject _eatenScoreTemplate = null;
        protected ghostComponent.Foods _currentFood;
        public static bonusPoints Instance = null;

        public T2DSceneObject SceneObject
        {
            get
            {
                return this.Owner as T2DSceneObject;
            }
        }

        public T2DSceneObject EatenScoreTemplate
        {
            get
            {
                return _eatenScoreTemplate;
            }
            set
            {
                _eatenScoreTemplate = value;
            }
        }


        public void ProcessTick(Move move, float dt)
        {
            if (pakController.Instance.playerWaiting || pakController.Instance.dead)
                return;
            if (_foodDuration > 0)
            {
                _foodDuration -= dt;
                // Hides the item only on the tick where the countdown crosses zero, e.g. 0.3 left
                // with dt 0.5 gives -0.2 and hides it; later ticks skip the block.
                if (_foodDuration < 0)
                    this.SceneObject.Visible = false;
            }
            // The lower threshold is tested first, so once fewer than 70 dots remain the first
            // branch can no longer run; if the count skips past 170 straight below 70, only one
            // item appears.
            if (FoodOrganizer.Instance.FoodCount() < secondFoodDotsLeft)
            {
                if (!madeFood2)
                {
                    madeFood2 = true;
                    SceneObject.Visible = true;
                    _sprite.SetAnimationFrame(FoodFrames[_currentFood]);
                    // Visible for a random 9 to 10 seconds.
                    _foodDuration = TorqueUtil.GetFastRandomFloat(9.0f,10.0f);
                }
                
            }else if(FoodOrganizer.Instance.FoodCount() < firstFoodDotsLeft)
            {
                if (!madeFood1)
                {
                    madeFood1 = true;
                    SceneObject.Visible = true;
                    _sprite.SetAnimationFrame(FoodFrames[_currentFood]);
                    _foodDuration = TorqueUtil.GetFastRandomFloat(9.0f,10.0f);
                }
                
            }
            // Hiding the item first ensures it is scored once per appearance.
            if (SceneObject.Visible && (Vector2.Distance(SceneObject.Position, pakController.Instance.SceneObject.Position) < 1.0f))
            {
                SceneObject.Visible = false;
                Globals.Globals.CurrentScore += FoodValues[_currentFood];
                // EatenScoreTemplate must be assigned and must carry an InSceneTextElement, or the
                // clone and text lookup fail.
                T2DSceneObject eatenScore = this.EatenScoreTemplate.Clone() as T2DSceneObject;
                eatenScore.Position = SceneObject.Position;
                InSceneTextElement scoreText = eatenScore.Components.FindComponent<InSceneTextElement>();
                scoreText.Text = FoodValues[_currentFood].ToString();
                // Registering the clone adds it to the scene so the label is shown.
                TorqueObjectDatabase.Instance.Register(eatenScore);
                SoundManager.Instance.PlaySound("effects", "wahwah");
            }

        }
        
        /// <summary>
        /// Re-arms both appearances for a new round, hides the item and takes the food from
        /// ghostComponent's definition.
        /// </summary>
        public void reset()
        {
            madeFood1 = false;
            madeFood2 = false;
            this.SceneObject.Visible = false;
            _currentFood = ghostComponent.getDefinition().CurrentFood;
        }

        /// <summary>
        /// Nothing to interpolate; all work happens in ProcessTick.
        /// </summary>
        public void InterpolateTick(float k)
        {
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
            {
                return false;
            }
            (owner as T2DSceneObject).Visible = false;
            // Held for SetAnimationFrame, which selects the picture for the current food.
            _sprite = owner as T2DAnimatedSprite;

            ProcessList.Instance.AddTickCallback(owner, this);
            FoodValues.Add(ghostComponent.Foods.Cherry, 100);
            FoodValues.Add(ghostComponent.Foods.Strawberry, 300);
            FoodValues.Add(ghostComponent.Foods.Peach, 500);
            FoodValues.Add(ghostComponent.Foods.Apple, 700);
            FoodValues.Add(ghostComponent.Foods.Grapes, 1000);
            FoodValues.Add(ghostComponent.Foods.Galaxian, 2000);
            FoodValues.Add(ghostComponent.Foods.Bell, 3000);
            FoodValues.Add(ghostComponent.Foods.Key, 5000);
            // Frame indexes follow the same food order as the point values above, one frame per
            // food.
            FoodFrames.Add(ghostComponent.Foods.Cherry, 0);
            FoodFrames.Add(ghostComponent.Foods.Strawberry, 1);
            FoodFrames.Add(ghostComponent.Foods.Peach, 2);
            FoodFrames.Add(ghostComponent.Foods.Apple, 3);
            FoodFrames.Add(ghostComponent.Foods.Grapes, 4);
            FoodFrames.Add(ghostComponent.Foods.Galaxian, 5);
            FoodFrames.Add(ghostComponent.Foods.Bell, 6);
            FoodFrames.Add(ghostComponent.Foods.Key, 7);
            Instance = this;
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
