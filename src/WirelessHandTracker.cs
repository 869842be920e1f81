/*
 * Wireless hand tracker with an empty constructor and no-op subscribeImpl and unsubscribeImpl.
 */
using System.Net.Sockets;

namespace nuitrack
{
    class WirelessHandTracker : HandTracker
    {
        private Socket client;
        private HandTrackerData handBuffer = null;
        private HandDataDecompressor decompressor = new HandDataDecompressor();

        public WirelessHandTracker()
        {
        }

        protected override void subscribeImpl()
        {
        }

        protected override void unsubscribeImpl()
        {
        }
    }
}
