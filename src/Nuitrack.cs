/*
 * Static entry point that picks a native or wireless backend, keeps it in impl and forwards the
 * lifecycle calls to it. Init must come first: Run and Update throw ModuleNotInitializedException
 * while impl is null, and the tracker Create methods read IsNative, which depends on the mode Init
 * stores. Issue reports raised by the backend through NuitrackImpl are re-raised on
 * onIssueUpdateEvent between Init and Release.
 */
using System.IO;
using nuitrack.issues;

namespace nuitrack
{
    public class Nuitrack
    {
        public enum NuitrackMode
        {
            AUTO = 0,
            RELEASE = 1,
            DEBUG = 2
        }

        internal static NuitrackImpl impl = null;

        public delegate void OnIssueUpdate(IssuesData issuesData);
        public static event OnIssueUpdate onIssueUpdateEvent = null;

        private static NuitrackMode nuitrackMode = NuitrackMode.AUTO;

        /// <summary>
        /// RELEASE forces native and DEBUG forces wireless; AUTO chooses native only when both
        /// /sdcard and /sdcard/Android exist.
        /// </summary>
        public static bool IsNative
        {
            get
            {
                if (nuitrackMode == NuitrackMode.RELEASE)
                {
                    return true;
                }
                if (nuitrackMode == NuitrackMode.DEBUG)
                {
                    return false;
                }
                if (Directory.Exists("/sdcard") && Directory.Exists("/sdcard/Android"))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public static void Init(string config = "", NuitrackMode mode = NuitrackMode.AUTO)
        {
            // Stored before IsNative is read, because IsNative decides from it.
            nuitrackMode = mode;
            if (Nuitrack.IsNative)
            {
                Nuitrack.impl = new NativeNuitrack();
            }
            else
            {
                Nuitrack.impl = new WirelessNuitrack();
            }
            Nuitrack.impl.Init(config);
            // Each Init adds one more handler, and each Release removes one.
            NuitrackImpl.onIssueUpdateEvent += onIssuesUpdateCallback;
        }

        private static void onIssuesUpdateCallback(IssuesData issuesData)
        {
            if (onIssueUpdateEvent != null)
            {
                onIssueUpdateEvent(issuesData);
            }
        }

        public static void Run()
        {
            if (Nuitrack.impl != null)
            {
                Nuitrack.impl.Run();
            }
            else
            {
                throw new ModuleNotInitializedException();
            }
        }

        public static void Update()
        {
            if (Nuitrack.impl != null)
            {
                Nuitrack.impl.Update();
            }
            else
            {
                throw new ModuleNotInitializedException();
            }
        }

        public static void Release()
        {
            // Unhooks the issue handler before releasing the backend; impl itself stays set.
            NuitrackImpl.onIssueUpdateEvent -= onIssuesUpdateCallback;
            if (Nuitrack.impl != null)
            {
                Nuitrack.impl.Release();
            }
        }
    }
}
