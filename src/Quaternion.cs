/*
 * Holds a quaternion as four signed bytes and expands it into a row-major 3 by 3 rotation matrix
 * for Orientation.
 */
namespace nuitrack
{
    class Quaternion
    {
        public sbyte qx, qy, qz, qw;

        public void fillOrient(out Orientation orient)
        {
            orient = new Orientation();

            // Scaling by 1/127 maps 127 to 1.0 and -128 to about -1.008.
            float qfx = qx / 127.0f;
            float qfy = qy / 127.0f;
            float qfz = qz / 127.0f;
            float qfw = qw / 127.0f;

            float w2 = qfw * qfw;
            float x2 = qfx * qfx;
            float y2 = qfy * qfy;
            float z2 = qfz * qfz;
            // Dividing by the squared norm still yields a rotation for a non-unit quaternion; qw =
            // 127 with the rest 0 gives the identity. All-zero components make s infinite and
            // every entry NaN.
            double s = 1 / (w2 + x2 + y2 + z2);

            orient.Matrix = new float[9];

            orient.Matrix[0] = (float)((x2 - y2 - z2 + w2) * s);
            orient.Matrix[4] = (float)((-x2 + y2 - z2 + w2) * s);
            orient.Matrix[8] = (float)((-x2 - y2 + z2 + w2) * s);

            float xy = qfx * qfy;
            float wz = qfz * qfw;
            orient.Matrix[3] = (float)(2.0 * (xy + wz) * s);
            orient.Matrix[1] = (float)(2.0 * (xy - wz) * s);

            float xz = qfx * qfz;
            float wy = qfy * qfw;
            orient.Matrix[6] = (float)(2.0 * (xz - wy) * s);
            orient.Matrix[2] = (float)(2.0 * (xz + wy) * s);

            float yz = qfy * qfz;
            float wx = qfx * qfw;
            orient.Matrix[7] = (float)(2.0 * (yz + wx) * s);
            orient.Matrix[5] = (float)(2.0 * (yz - wx) * s);
        }
    }
}
