/*
 * Backend for wireless mode: it holds the device address and turns Update and Release into the
 * onUpdate and onRelease events that WirelessSkeletonTracker subscribes to.
 */
using System;
using System.Net;
using System.Net.Sockets;
using nuitrack.issues;

namespace nuitrack
{
    class WirelessNuitrack : NuitrackImpl
    {
        public delegate void OnUpdate(UInt64 timestamp);
        public event OnUpdate onUpdate;
        public delegate void OnRelease();
        public event OnRelease onRelease;

        private IPAddress address = null;

        public IPAddress Address
        {
            get { return this.address; }
        }

        public WirelessNuitrack()
        {
        }

        public override void Init(string config)
        {
            // An empty config falls back to a fixed default address; any other text must parse as
            // an IP address, or Parse throws FormatException.
            this.address = IPAddress.Parse(string.IsNullOrEmpty(config) ? "192.168.1.1" : config);
        }

        public void unused(UInt64 timestamp)
        { }

        public override void Run()
        {
            // Each Run adds one more no-op handler, so onUpdate has a handler after Run.
            this.onUpdate += unused;
        }

        public override void Update()
        {
            if (onUpdate != null)
            {
                UInt64 timestamp = 0;
                // Handlers always receive timestamp 0.
                onUpdate(timestamp);
            }
        }

        public override void Release()
        {
            if (onRelease != null)
            {
                onRelease();
            }
        }
    }
}
