/*
 * Declares float structs passed to and from native calls; sequential layout keeps fields in
 * declaration order so the managed layout matches the native one, and Vector3 cannot change after
 * construction.
 */
using System.Runtime.InteropServices;

namespace nuitrack
{
    [StructLayout(LayoutKind.Sequential)]
    public struct Vector3
    {
        private float x;
        private float y;
        private float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public float X { get { return x; } }

        public float Y { get { return y; } }

        public float Z { get { return z; } }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct BoundingBox
    {
        private float top;
        private float bottom;
        private float left;
        private float right;
    }
}
