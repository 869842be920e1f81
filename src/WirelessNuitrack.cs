using System;
using System.Net.Sockets;
using nuitrack.issues;

namespace nuitrack
{
    class WirelessNuitrack : NuitrackImpl
    {
        public delegate void OnUpdate(UInt64 timestamp);
        public event OnUpdate onUpdate;

        public WirelessNuitrack()
        {
        }

        public override void Init(string config)
        {
        }

        public void unused(UInt64 timestamp)
        { }

        public override void Run()
        {
            this.onUpdate += unused;
        }

        public override void Update()
        {
            if (onUpdate != null)
            {
                UInt64 timestamp = 0;
                onUpdate(timestamp);
            }
        }

        public override void Release()
        {
        }
    }
}
