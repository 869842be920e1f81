/*
 * Decodes the compact binary encodings in wireless frame payloads on top of BinaryReader:
 * variable-length bytes and 16-bit values, UTF-8 characters of up to three bytes, and 16-byte
 * packed joints. Every method advances the same stream position, so callers must read fields in
 * payload order.
 */
using System.IO;

namespace nuitrack
{
    public class TerminateException : System.Exception
    {
        public TerminateException() : base()
        {
        }
    }

    class CompressedReader : BinaryReader
    {
        public CompressedReader(Stream input) : base(input)
        {
        }

        /// <summary>
        /// A lead byte below 255 is the value itself; 255 adds the next byte, so FF 10 yields 255 +
        /// 16 = 271.
        /// </summary>
        public ushort ReadPackedByte()
        {
            ushort b = ReadByte();
            if (b == 0xFF)
            {
                b += ReadByte();
            }

            return b;
        }

        /// <summary>
        /// Strips the UTF-8 marker bits from one to three bytes; C3 A9 gives (195 - 192) * 64 +
        /// (169 - 128) = 233. Lead bytes of 240 and above throw.
        /// </summary>
        public char ReadPackedUTF8Char()
        {
            byte b = ReadByte();
            if (b < 128)
            {
                return System.Convert.ToChar(b);
            }
            else if (b < 224)
            {
                char ch = System.Convert.ToChar((b - 192) * 64);
                ch += System.Convert.ToChar(ReadByte() - 128);
                return ch;
            }
            else if (b < 240)
            {
                char ch = System.Convert.ToChar((b - 224) * 4096);
                ch += System.Convert.ToChar((ReadByte() - 128) * 64);
                ch += System.Convert.ToChar(ReadByte() - 128);
                return ch;
            }
            else
            {
                throw new System.Exception("Unsupported UTF8 Sequence");
            }
        }

        /// <summary>
        /// Up to 254 fits one byte; FF then a byte below 255 adds 255 (FF 05 gives 260); FF FF is
        /// followed by a little-endian UInt16.
        /// </summary>
        public ushort ReadPackedUInt16()
        {
            ushort value = ReadByte();
            if (value < 255)
            {
                return value;
            }

            value = ReadByte();
            if (value < 255)
            {
                return System.Convert.ToUInt16(value + 255);
            }
            else
            {
                return ReadUInt16();
            }
        }

        public PackedJoint ReadPackedJoint()
        {
            var joint = new PackedJoint();
            joint.jt = this.ReadByte();
            joint.rx = this.ReadInt16();
            joint.ry = this.ReadInt16();
            joint.rz = this.ReadInt16();
            joint.px = this.ReadInt16();
            joint.py = this.ReadInt16();
            joint.confidence = this.ReadByte();
            joint.qtr.qx = this.ReadSByte();
            joint.qtr.qy = this.ReadSByte();
            joint.qtr.qz = this.ReadSByte();
            joint.qtr.qw = this.ReadSByte();
            return joint;
        }
    }
}
