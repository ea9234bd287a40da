/*
 * Shows, on one of a row of level-indicator sprites, the food icon for a level, and refreshes only
 * when the global current level changes. Each instance holds its slot number in OurIndex.
 * ProcessTick compares Globals.CurrentLevel with the cached lastLevel, hides slots above the
 * current level and otherwise picks the frame for the food of the level that slot stands for.
 * Registration requires a scene-object owner, adds the component to the tick list and fills the
 * shared food-to-frame table once; reset forces a refresh on the next tick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using RenveBex.Torque.Core;
using RenveBex.Torque.T2D;
using RenveBex.Torque.Sim;
using SoltaDex.ghosts;

namespace SoltaDex.map
{
    [TorqueXmlSchemaType]
    public class whatLevelIndicators : TorqueComponent, ITickObject
    {
        protected int _ourIndex = 0;
        private T2DAnimatedSprite _sprite;
        public T2DSceneObject SceneObject
        {
            get
            {
                return Owner as T2DSceneObject;
            }
        }

        public int OurIndex
        {
            get
            {
                return _ourIndex;
            }
            set
            {
                _ourIndex = value;
            }
        }

        /// <summary>
        /// Shared by every indicator and filled only by the first registration, through the Count
        /// check in _OnRegister; each food value maps to a frame index of the sprite's animation.
        /// </summary>
        protected static Dictionary<ghostComponent.Foods, uint> FoodFrames = new Dictionary<ghostComponent.Foods,uint>();

        /// <summary>
        /// -1 matches no level, so the first tick after registration or after reset always
        /// refreshes.
        /// </summary>
        protected int lastLevel = -1;

        public void ProcessTick(Move move, float dt)
        {
            int ourIndex = OurIndex;

            if (Globals.Globals.CurrentLevel != lastLevel)
            {
                lastLevel = Globals.Globals.CurrentLevel;
                // Slots numbered above the current level are hidden, e.g. on level 2 slots 3 and
                // up are invisible.
                if (ourIndex > lastLevel)
                {
                    SceneObject.Visible = false;
                    return;
                }
                SceneObject.Visible = true;
                if (lastLevel <= 7)
                {
                    _sprite.SetAnimationFrame(FoodFrames[ghostComponent.getDefinition(ourIndex).CurrentFood]);
                    // Pausing holds the chosen frame instead of letting the animation advance.
                    _sprite.PauseAnimation();
                }
                else
                {
                    // Past level 7 the row scrolls so slot 7 shows the current level and the lower
                    // slots show the levels before it: on level 10, slot 7 shows level 10 and slot
                    // 0 shows level 3.
                    int shownLevel = lastLevel - (7 - ourIndex);
                    _sprite.SetAnimationFrame(FoodFrames[ghostComponent.getDefinition(shownLevel).CurrentFood]);
                    _sprite.PauseAnimation();
                }
            }
        }

        public void reset()
        {
            lastLevel = -1;
        }

        public void InterpolateTick(float k) { }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if(!base._OnRegister(owner))
                return false;

            if(!(owner is T2DSceneObject))
                return false;

            _sprite = owner as T2DAnimatedSprite;

            ProcessList.Instance.AddTickCallback(owner, this);

            if (FoodFrames.Count <= 0)
            {
                FoodFrames.Add(ghostComponent.Foods.Cherry, 0u);
                FoodFrames.Add(ghostComponent.Foods.Strawberry, 1u);
                FoodFrames.Add(ghostComponent.Foods.Peach, 2u);
                FoodFrames.Add(ghostComponent.Foods.Apple, 3u);
                FoodFrames.Add(ghostComponent.Foods.Grapes, 4u);
                FoodFrames.Add(ghostComponent.Foods.Galaxian, 5u);
                FoodFrames.Add(ghostComponent.Foods.Bell, 7u);
                FoodFrames.Add(ghostComponent.Foods.Key, 6u);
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
