/*
 * Receives skeleton frames over TCP on a background thread and hands them to handlers on the
 * thread that calls Nuitrack.Update. The thread decodes each frame into skeletonBuffer;
 * nuitrackUpdate, driven by WirelessNuitrack.onUpdate, swaps the buffer out and signals it.
 * Construction needs Nuitrack.impl to be a WirelessNuitrack, and nuitrackRelease or the finalizer
 * stop the thread by clearing working.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace nuitrack
{
    class WirelessSkeletonTracker : SkeletonTracker
    {
        /// <summary>
        /// Written by the network thread and taken by nuitrackUpdate; a frame overwritten before
        /// the next update is never signalled.
        /// </summary>
        private SkeletonData skeletonBuffer;

        private bool working;
        private System.Threading.Thread update;
        private SkeletonDataDecompressor decompressor = new SkeletonDataDecompressor();
        private double processingTime = 0.0;
        private IPAddress address;

        /// <summary>
        /// Hooks the backend's update and release events and copies its address before starting the
        /// thread that connects to it.
        /// </summary>
        public WirelessSkeletonTracker()
        {
            ((WirelessNuitrack)Nuitrack.impl).onUpdate += nuitrackUpdate;
            ((WirelessNuitrack)Nuitrack.impl).onRelease += nuitrackRelease;
            this.address = ((WirelessNuitrack)Nuitrack.impl).Address;

            working = true;
            update = new System.Threading.Thread(updateThread);
            update.IsBackground = true;
            update.Start();
        }

        ~WirelessSkeletonTracker()
        {
            working = false;

            // Interrupt makes the thread's current or next Thread.Sleep throw
            // ThreadInterruptedException; Join then waits for the thread to end.
            update.Interrupt();
            update.Join();
        }

        public void updateThread()
        {
            while(working)
            {
                //Process start updater
                SocketWrapper updater = null;
                try
                {
                    // Each pass first opens a short connection on port 8050, sends one byte and
                    // closes it; a failure is logged and waits one second, and the stream step
                    // still runs.
                    IPEndPoint RemoteEndPoint = new IPEndPoint(this.address, 8050);
                    updater = new SocketWrapper();
                    while(!updater.ConnectTo(RemoteEndPoint))
                    { }
                    updater.Send((byte)6);
                }
                catch (SocketException se)
                {
                    Console.WriteLine(se.Message);
                    System.Threading.Thread.Sleep(1000);
                }
                catch
                {
                    Console.WriteLine("No updater connect");
                    System.Threading.Thread.Sleep(1000);
                }
                finally
                {
                    if (updater != null)
                    {
                        updater.Close();
                    }
                }

                //Process stream
                SocketWrapper client = null;
                try
                {
                    IPEndPoint RemoteEndPoint = new IPEndPoint(this.address, 8049);
                    client = new SocketWrapper();
                    while(!client.ConnectTo(RemoteEndPoint))
                    { }

                    int ignore;
                    byte modalityId = 4;
                    // The handshake reads one integer and drops it, then sends a fixed run of
                    // single bytes and two big-endian integers.
                    client.Receive(out ignore);
                    client.Send((byte)0);
                    client.Send(160);
                    client.Send(120);
                    client.Send((byte)1);
                    client.Send((byte)0);
                    client.Send((byte)0);
                    client.Send((byte)1);
                    client.Send((byte)1);
                    while (working)
                    {
                        // Each request sends the modality byte and reads a four-byte size, a
                        // one-byte kind and then exactly size bytes; only kind 2 is decoded, and
                        // other payloads are read anyway so the next header starts in the right
                        // place.
                        client.Send(modalityId);
                        int frameDataSize;
                        client.Receive(out frameDataSize);
                        byte id;
                        client.Receive(out id);
                        byte[] currentData;
                        client.Receive(out currentData, ref frameDataSize);

                        if (id == 2)
                        {
                            SkeletonData currentFrame;
                            UInt64 timeStamp;
                            decompressor.Decompress(ref currentData, out currentFrame, out timeStamp);
                            skeletonBuffer = currentFrame;
                            perfInfo = perf.Tick();
                        }
                        System.Threading.Thread.Sleep(1);
                    }
                }
                catch (SocketException se)
                {
                    Console.WriteLine(se.Message);
                    System.Threading.Thread.Sleep(1000);
                }
                catch (System.Threading.ThreadInterruptedException tie)
                {
                    Console.WriteLine(tie.Message);
                    // An interrupt ends the thread instead of reconnecting.
                    break;
                }
                catch
                {
                    Console.WriteLine("No connect");
                    System.Threading.Thread.Sleep(1000);
                }
                finally
                {
                    if (client != null)
                    {
                        client.Close();
                    }
                }
            }
        }

        public void nuitrackUpdate(UInt64 timestamp)
        {
            if (skeletonBuffer != null)
            {
                // Exchange takes the frame and leaves null, so each frame is signalled at most
                // once even if the thread stores a new one at the same moment.
                skeletonData = System.Threading.Interlocked.Exchange(ref skeletonBuffer, null);

                SignalOnUpdate(skeletonData);
            }
        }

        public void nuitrackRelease()
        {
            // Ends the thread at its next loop check and detaches from the backend so later Update
            // calls skip this tracker.
            working = false;
            ((WirelessNuitrack)Nuitrack.impl).onUpdate -= nuitrackUpdate;
            ((WirelessNuitrack)Nuitrack.impl).onRelease -= nuitrackRelease;
        }

        protected override void subscribeImpl()
        {
        }

        protected override void unsubscribeImpl()
        {
        }
    }
}
