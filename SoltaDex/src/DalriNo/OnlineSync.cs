/*
 * Declares a parameterless callback delegate and the contract for an object synchronized online:
 * hooks for starting and ending sync, a hook run just before sending, and paired writing and
 * reading of a transfer record through packet streams.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using RenveBex.Torque.Core;

namespace DalriNo
{
    public delegate void AfterStopDelegate();

    public interface IOnlineSyncTarget
    {
        void startSynchronization();
        void endSynchronization();

        /// <summary>
        /// Called directly before results are sent.
        /// </summary>
        void prepareForSending();

        bool writeTransferRecord(PacketWriter writer);
        bool readTransferRecord(PacketReader reader);
    }
}
