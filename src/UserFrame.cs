/*
 * A frame of 16-bit per-pixel values stored as raw bytes, plus floor and per-user data.
 */
using System;

namespace nuitrack
{
    public class UserFrame : Frame<UInt16>
    {
        protected int numUsers;
        protected User[] users;
        protected Vector3 floor;
        protected Vector3 floorNormal;

        public Vector3 Floor
        {
            get { return floor; }
        }

        public Vector3 FloorNormal
        {
            get { return floorNormal; }
        }

        /// <summary>
        /// Row-major, two bytes per pixel in machine byte order: row 2, col 3 with 160 cols reads
        /// offset 646.
        /// </summary>
        protected override ushort GetValue(int row, int col)
        {
            return BitConverter.ToUInt16(this.data, (this.cols * row + col) * 2);
        }
    }
}
