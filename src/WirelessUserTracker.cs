/*
 * Wireless user tracker with an empty constructor and no-op subscribeImpl and unsubscribeImpl; it
 * holds a socket, a frame buffer and a SegmentationDataDecompressor.
 */
using System.Net.Sockets;

namespace nuitrack
{
    class WirelessUserTracker : UserTracker
    {
        private Socket client;
        private UserFrame userBuffer = null;
        private SegmentationDataDecompressor decompressor = new SegmentationDataDecompressor();
        
        public WirelessUserTracker()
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
