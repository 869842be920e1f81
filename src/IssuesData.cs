/*
 * Public issue data; the internal subclass keeps the native pointer it was built with.
 */
using System;

namespace nuitrack.issues
{
    public class IssuesData
    {
    }

    class NativeIssuesData : IssuesData
    {
        private IntPtr ptr;

        public NativeIssuesData(IntPtr ptr)
        {
            this.ptr = ptr;
        }
    }
}
