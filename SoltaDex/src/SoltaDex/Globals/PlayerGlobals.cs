/*
 * Declares an empty internal class with no members or behavior.
 */
using RenveBex.Torque.T2D;
using RenveBex.Torque.XNA;
using RenveBex.Torque.Core;
using RenveBex.Torque.MathUtil;

namespace SoltaDex.Globals
{
    class PlayerGlobals
    {
    }
}
