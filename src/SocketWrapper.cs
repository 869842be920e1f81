/*
 * Blocking TCP client over Socket with 500 ms send and receive timeouts that sends single bytes
 * and big-endian 32-bit integers and reads byte arrays of exact length.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace nuitrack
{
    class SocketWrapper
    {
        private Socket client;

        public SocketWrapper()
        {
            client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            client.SendTimeout = 500;
            client.ReceiveTimeout = 500;
        }

        public bool ConnectTo(IPEndPoint endpoint)
        {
            client.Connect(endpoint);
            return client.Connected;
        }

        public void Close()
        {
            client.Close();
        }

        public void Send(byte val)
        {
            byte[] sendBuffer = new byte[1] { val };
            client.Send(sendBuffer);
        }

        /// <summary>
        /// Sends the four bytes most significant first.
        /// </summary>
        public void Send(int val)
        {
            client.Send(BitConverter.GetBytes(IPAddress.HostToNetworkOrder(val)));
        }

        /// <summary>
        /// Reads exactly size bytes into a buffer that starts at most 65536 long and doubles,
        /// capped at size, each time it fills: 200000 bytes grow it 65536, 131072, 200000. Size 0
        /// returns an empty array, a closed peer throws ConnectionReset, and a timeout throws
        /// SocketException.
        /// </summary>
        public void Receive(out byte[] vals, ref int size)
        {
            if (size < 0)
            {
                throw new ArgumentOutOfRangeException("size");
            }
            vals = new byte[Math.Min(size, 65536)];
            int cnt = 0;
            while (cnt < size)
            {
                if (cnt == vals.Length)
                {
                    Array.Resize(ref vals, (int)Math.Min((long)size, (long)vals.Length * 2));
                }
                int received = client.Receive(vals, cnt, vals.Length - cnt, SocketFlags.None);
                if (received == 0)
                {
                    throw new SocketException((int)SocketError.ConnectionReset);
                }
                cnt += received;
            }
        }

        public void Receive(out byte val)
        {
            int size = 1;
            byte[] output;
            this.Receive(out output, ref size);
            val = output[0];
        }

        public void Receive(out int val)
        {
            int size = 4;
            byte[] output;
            this.Receive(out output, ref size);
            // The four bytes arrive in network order and are converted to host order.
            val = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(output, 0));
        }
    }
}
