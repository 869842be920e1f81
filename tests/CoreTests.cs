/*
 * Unit tests for the byte-level and bookkeeping parts: skeleton decompression, packed byte reads,
 * the performance counter window, socket failure on a closed peer, use before Init and the mapping
 * of status codes to exceptions.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace nuitrack.Tests
{
    public class CoreTests
    {
        [Fact]
        public void DecompressorPlacesEachPackedJointAtItsTypeAndScalesIt()
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            // Header bytes and a timestamp, then one user with ID 7 (as the asserts check), then
            // 20 joints.
            writer.Write(new byte[] { 2, 0xAA, 0xBB });
            writer.Write(123456789UL);
            writer.Write((byte)1);
            writer.Write((byte)7);
            // Joints are written from type 19 down to 0, which proves each one lands at its own
            // type and not at its place in the stream.
            for (int type = 19; type >= 0; --type)
            {
                writer.Write((byte)type);
                writer.Write((short)(type * 10));
                writer.Write((short)-type);
                writer.Write((short)(1000 + type));
                // Projected X 8191 and Y 4096 read back as 1 and 4096/8191, so projection is
                // divided by 8191; confidence byte 51 reads back as 51/255 = 0.2.
                writer.Write((short)8191);
                writer.Write((short)4096);
                writer.Write((byte)51);
                // Only Waist carries a rotation, expected to decode as a quarter turn about Y;
                // Head shows that the others decode to the identity.
                sbyte half = (sbyte)(type == (int)JointType.Waist ? 90 : 0);
                writer.Write(new byte[] { 0, (byte)half, 0, (byte)(half != 0 ? half : 127) });
            }
            byte[] bytes = stream.ToArray();

            SkeletonData data;
            UInt64 timestamp;
            new SkeletonDataDecompressor().Decompress(ref bytes, out data, out timestamp);

            Assert.Equal(123456789UL, timestamp);
            Assert.Equal(1, data.NumUsers);
            Skeleton skeleton = data.GetSkeletonByID(7);
            for (int type = 0; type < 20; ++type)
            {
                Joint joint = skeleton.GetJoint((JointType)type);
                Assert.Equal((JointType)type, joint.Type);
                Assert.Equal(new Vector3(type * 10, -type, 1000 + type), joint.Real);
                Assert.Equal(new Vector3(1, 4096 / 8191.0f, 1000 + type), joint.Proj);
                Assert.Equal(0.2f, joint.Confidence, 0.0001);
            }
            Assert.Equal(new float[] { 1, 0, 0, 0, 1, 0, 0, 0, 1 }, skeleton.GetJoint(JointType.Head).Orient.Matrix);
            Recording.AssertMatrix(Recording.QuarterTurnAboutY, skeleton.GetJoint(JointType.Waist).Orient.Matrix);

            // An empty buffer gives null data and timestamp 0 instead of throwing.
            byte[] empty = new byte[0];
            new SkeletonDataDecompressor().Decompress(ref empty, out data, out timestamp);
            Assert.Null(data);
            Assert.Equal(0UL, timestamp);
        }

        [Fact]
        public void PackedByteAddsTheByteAfter255()
        {
            // 0xFF means read on: 255 + 5 = 260, and the next call reads 7 by itself.
            CompressedReader reader = new CompressedReader(new MemoryStream(new byte[] { 0xFF, 0x05, 0x07 }));
            Assert.Equal(260, reader.ReadPackedByte());
            Assert.Equal(7, reader.ReadPackedByte());
        }

        [Fact]
        public void PerformanceCounterRefusesAnEmptyWindowAndKeepsTheLastTicksOnly()
        {
            // A window of 2 keeps the last two spans. Ticks 1 to 3 include the 150 ms gap, so the
            // maximum is at least 150 and the average is half of max plus last. After tick 4, both
            // kept spans are short.
            Assert.Throws<ArgumentException>(() => new PerformanceCounter(0));

            PerformanceCounter counter = new PerformanceCounter(2);
            Assert.Equal(0, counter.Tick().maximumTimespan);
            Thread.Sleep(150);
            counter.Tick();
            PerformanceInfo info = counter.Tick();
            Assert.True(info.maximumTimespan >= 150);
            Assert.Equal((info.maximumTimespan + info.lastTimespan) / 2, info.averageTimespan, 9);

            info = counter.Tick();
            Assert.True(info.maximumTimespan < 150);
        }

        [Fact]
        public void ReceiveFailsOnceThePeerClosesTheConnection()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            SocketWrapper client = new SocketWrapper();
            client.ConnectTo((IPEndPoint)listener.LocalEndpoint);
            // The accepted socket is closed at once, so Receive must fail. It runs on a background
            // thread with a 5 s join, so a hang fails the test instead of blocking it.
            listener.AcceptSocket().Close();
            listener.Stop();

            Exception error = null;
            Thread receive = new Thread(() =>
            {
                try
                {
                    int value;
                    client.Receive(out value);
                }
                catch (Exception exception)
                {
                    error = exception;
                }
            });
            receive.IsBackground = true;
            receive.Start();
            Assert.True(receive.Join(5000));
            Assert.IsType<SocketException>(error);
        }

        [Fact]
        public void RunAndUpdateBeforeInitThrow()
        {
            // Clearing impl puts Nuitrack back in its state before Init for this check.
            Nuitrack.impl = null;
            Assert.Throws<ModuleNotInitializedException>(() => Nuitrack.Run());
            Assert.Throws<ModuleNotInitializedException>(() => Nuitrack.Update());
        }

        [Fact]
        public void ThrowExceptionTurnsEachCodeIntoItsException()
        {
            NativeImporter.throwException(NativeImporter.ExceptionType.SUCCESS);
            Assert.Throws<TerminateException>(() => NativeImporter.throwException(NativeImporter.ExceptionType.TERMINATE_EXCEPTION));
            Assert.Throws<ModuleNotInitializedException>(
                () => NativeImporter.throwException(NativeImporter.ExceptionType.MODULE_NOT_INITIALIZED_EXCEPTION));
            // CONFIG_NOT_FOUND_EXCEPTION has no type of its own, so it surfaces as a plain
            // Exception that names the code.
            Exception exception = Assert.Throws<Exception>(
                () => NativeImporter.throwException(NativeImporter.ExceptionType.CONFIG_NOT_FOUND_EXCEPTION));
            Assert.Contains("CONFIG_NOT_FOUND_EXCEPTION", exception.Message);
        }
    }
}
