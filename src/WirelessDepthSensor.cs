/*
 * Wireless depth sensor whose constructor sets the output mode to 160 by 120; subscribing and
 * unsubscribing do nothing.
 */
using System.Net.Sockets;

namespace nuitrack
{
    class WirelessDepthSensor : DepthSensor
    {
        private DepthFrame depthBuffer;
        private Socket client;

        System.Threading.Thread update = null;

        private DepthDataDecompressor decompressor = new DepthDataDecompressor();

        public WirelessDepthSensor()
        {
            this.mode = new OutputMode();
            this.mode.XRes = 160;
            this.mode.YRes = 120;
        }

        protected override void subscribeImpl()
        {
        }

        protected override void unsubscribeImpl()
        {
        }
    }
}
