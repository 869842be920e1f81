/*
 * Wireless gesture recognizer with an empty constructor and no-op subscribeImpl and
 * unsubscribeImpl.
 */
using System.Net.Sockets;

namespace nuitrack
{
    class WirelessGestureRecognizer : GestureRecognizer
    {
        private Socket client;
        private GestureData gestureBuffer = null;
        private GestureDataDecompressor decompressor = new GestureDataDecompressor();


        public WirelessGestureRecognizer()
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
