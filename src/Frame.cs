/*
 * Base for 2-D frames that holds size, ID, timestamp and raw bytes; the read-only indexer passes
 * each (row, col) lookup to the subclass's GetValue.
 */
using System;

namespace nuitrack
{
    public abstract class Frame<T>
    {
        protected int rows;
        protected int cols;
        protected UInt64 id;
        protected UInt64 timestamp;
        protected byte[] data;

        public int Rows
        {
            get { return this.rows; }
        }

        public int Cols
        {
            get { return this.cols; }
        }

        public T this[int row, int col]
        {
            get { return GetValue(row, col); }
        }

        protected abstract T GetValue(int row, int col);
    }
}
