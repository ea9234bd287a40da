/*
 * Hides the 2D scene object it is attached to as soon as the component registers, and refuses to
 * attach to any owner that is not a 2D scene object.
 */
using RenveBex.Torque.Core;
using RenveBex.Torque.T2D;

namespace Ape.Physics
{
    [TorqueXmlSchemaType]
    public class Invisible : TorqueComponent
    {
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);

        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
                return false;

            // Returning false keeps the component off owners that are not scene objects, because
            // only those have a Visible flag to clear.
            if (!(owner is T2DSceneObject))
                return false;

            (owner as T2DSceneObject).Visible = false;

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
