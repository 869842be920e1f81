/*
 * Turns one wireless skeleton payload into a SkeletonData and its timestamp by reading it with
 * CompressedReader.
 */
using System;
using System.IO;

namespace nuitrack
{
    class SkeletonDataDecompressor
    {
        public SkeletonDataDecompressor()
        {

        }

        public void Decompress(ref byte[] bytes, out SkeletonData data, out UInt64 timeStamp)
        {
            data = null;
            timeStamp = 0;

            // An empty payload leaves data null and timeStamp 0.
            if (bytes.Length == 0)
            {
                return;
            }

            data = new SkeletonData();

            using (var stream = new MemoryStream(bytes))
            using (var reader = new CompressedReader(stream))
            {
                // A count byte and that many following bytes are skipped before the little-endian
                // timestamp.
                int count = reader.ReadByte();
                for (var i = 0; i < count; ++i)
                {
                    reader.ReadByte();
                }
                timeStamp = reader.ReadUInt64();
                int numUsers = reader.ReadByte();

                data.NumUsers = numUsers;
                data.Skeletons = new Skeleton[numUsers];

                for (var i = 0; i < numUsers; ++i)
                {
                    int id = reader.ReadByte();
                    // Each user carries 20 packed joints of 16 bytes, placed by their type byte
                    // into a 25-slot array; slots not sent keep a default Joint, and a type byte
                    // of 25 or more throws.
                    Joint[] joints = new Joint[25];
                    for (int j = 0; j < 20; ++j)
                    {
                        Joint joint;
                        var packed = reader.ReadPackedJoint();
                        packed.fillJoint(out joint);
                        joints[packed.jt] = joint;
                    }
                    data.Skeletons[i] = new Skeleton(id, joints);
                }
            }
        }
    }
}
