/*
 * Drives the library through native calls: each lifecycle method forwards to its native
 * counterpart and turns the returned status into an exception through throwException. Init also
 * registers a static issue callback, which wraps each native issue pointer in NativeIssuesData and
 * raises it through NuitrackImpl.SignalOnIssuesUpdate.
 */
using System;
using nuitrack.issues;

namespace nuitrack
{
    class NativeNuitrack : NuitrackImpl
    {
        /// <summary>
        /// A static field keeps the delegate reachable, so the garbage collector cannot reclaim it
        /// while native code may still call it.
        /// </summary>
        private static NativeImporter.OnIssueTrackerUpdateCallback onUpdate;

        public NativeNuitrack()
        {
        }

        public override void Init(string config)
        {
            NativeImporter.ExceptionType exOutput = NativeImporter.nuitrack_InitializeFromConfig(config);
            NativeImporter.throwException( exOutput );
            connectIssueCallback();
        }

        private static void connectIssueCallback()
        {
            onUpdate = new NativeImporter.OnIssueTrackerUpdateCallback(OnUpdateCallback);
            NativeImporter.nuitrack_OnIssueTrackerUpdate(onUpdate);
        }

        private static void OnUpdateCallback(System.IntPtr data)
        {
            IssuesData issuesData = new NativeIssuesData(data);
            SignalOnIssuesUpdate(issuesData);
        }

        public override void Run()
        {
            NativeImporter.ExceptionType exOutput = NativeImporter.nuitrack_Run();
            NativeImporter.throwException( exOutput );
        }

        public override void Update()
        {
            NativeImporter.ExceptionType exOutput = NativeImporter.nuitrack_Update();
            NativeImporter.throwException( exOutput );
        }

        public override void Release()
        {
            NativeImporter.ExceptionType exOutput = NativeImporter.nuitrack_Release();
            NativeImporter.throwException( exOutput );
        }
    }
}
