/*
 * Declares an empty generic TorqueInterface subclass restricted to reference-type arguments.
 */
using RenveBex.Torque.Materials;

namespace RenveBex.Torque.Core
{
    public class TorqueInterfaceWrap<T> : TorqueInterface
        where T : class
    {
    } 
}
