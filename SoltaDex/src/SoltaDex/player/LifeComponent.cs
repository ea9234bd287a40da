/*
 * Marks a T2DSceneObject as one life icon by adding this component to LifeManager.Instance.List
 * when the object registers. Owners of any other type are refused.
 */
using System;
using System.Collections.Generic;
using RenveBex.Torque.T2D;
using RenveBex.Torque.Core;

namespace SoltaDex.player
{
    [TorqueXmlSchemaType]
    public class LifeComponent : TorqueComponent
    {
        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            // A false result stops registration, so a non-scene owner never reaches the shared
            // list and SceneObject is never null for listed icons.
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject)) { return false; }

            LifeManager.Instance.List.Add(this);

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
