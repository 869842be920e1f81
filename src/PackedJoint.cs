/*
 * Holds one joint as read by CompressedReader and expands it into a Joint.
 */
namespace nuitrack
{
    class PackedJoint
    {
        public short rx, ry, rz;
        public short px, py;
        public byte confidence;
        public byte jt;
        public Quaternion qtr = new Quaternion();

        public void fillJoint(out Joint j)
        {
            j = new Joint();
            Orientation o;
            qtr.fillOrient(out o);

            j.Type = (JointType)jt;
            // Confidence 255 maps to 1.0 and 128 to about 0.502.
            j.Confidence = (float)(confidence / 255.0);
            j.Real = new Vector3(rx, ry, rz);
            // Projected x and y scale by 1/8191, so 4096 gives about 0.5; z reuses rz.
            j.Proj = new Vector3(px / 8191.0f, py / 8191.0f, rz);
            j.Orient = o;
        }
    }
}
