#if XBOX
using RenveBex.Torque.XNA;
#else
using PlatformExtensions;
#endif

namespace RenveBex.Torque.Core
{
    public abstract class ValueInterface<T> : TorqueInterface
    {
        public abstract TorqueCookieType get_Value(TorqueCookie value);

        [System.Runtime.CompilerServices.IndexerName("DefaultValue")]
        public abstract TorqueCookieType this[TorqueCookie value] { get;}
    }
}
