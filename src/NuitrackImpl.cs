/*
 * Abstract backend behind the Nuitrack facade, with Init, Run, Update and Release to override and
 * one static issue event shared by all backends; SignalOnIssuesUpdate raises it and does nothing
 * when no handler is attached.
 */
using nuitrack.issues;

namespace nuitrack
{
    abstract class NuitrackImpl
    {
        public delegate void OnIssueUpdate(IssuesData issuesData);
        public static event OnIssueUpdate onIssueUpdateEvent = null;

        public abstract void Init(string config);

        protected static void SignalOnIssuesUpdate(IssuesData issuesData)
        {
            if (onIssueUpdateEvent != null)
            {
                onIssueUpdateEvent(issuesData);
            }
        }

        public abstract void Run();

        public abstract void Update();

        public abstract void Release();
    }
}
