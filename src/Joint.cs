/*
 * Defines the joint kinds and the Joint struct that native calls fill directly. JointType codes
 * run from None at 0 to RightFoot at 24. The example walks all of them with Enum.GetValues. Joint
 * uses sequential layout, so its field order (type, confidence, real, projected, orientation) must
 * match the native record written through nuitrack_GetSkeletonJoint's out parameter.
 */
using System.Runtime.InteropServices;

namespace nuitrack
{
    public enum JointType
    {
        None = 0,
        Head = 1,
        Neck = 2,
        Torso = 3,
        Waist = 4,
        LeftCollar = 5,
        LeftShoulder = 6,
        LeftElbow = 7,
        LeftWrist = 8,
        LeftHand = 9,
        LeftFingertip = 10,
        RightCollar = 11,
        RightShoulder = 12,
        RightElbow = 13,
        RightWrist = 14,
        RightHand = 15,
        RightFingertip = 16,
        LeftHip = 17,
        LeftKnee = 18,
        LeftAnkle = 19,
        LeftFoot = 20,
        RightHip = 21,
        RightKnee = 22,
        RightAnkle = 23,
        RightFoot = 24
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct Joint
    {
        private JointType type;
        private float confidence;
        private Vector3 real;
        /// <summary>
        /// Tests expect X and Y as image fractions and Z to repeat the real depth, e.g. (0.5, 0.5,
        /// 2100) for a torso at real Z 2100.
        /// </summary>
        private Vector3 proj;
        private Orientation orient;

        public JointType Type
        {
            get { return this.type; }
            set { this.type = value; }
        }

        public float Confidence
        {
            get { return this.confidence; }
            set { this.confidence = value; }
        }

        public Vector3 Real
        {
            get { return this.real; }
            set { this.real = value; }
        }

        public Vector3 Proj
        {
            get { return this.proj; }
            set { this.proj = value; }
        }

        public Orientation Orient
        {
            get { return this.orient; }
            set { this.orient = value; }
        }
    }
}
