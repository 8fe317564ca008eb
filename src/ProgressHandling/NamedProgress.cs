/*
 * Adds two free-text labels, an action description and a title, to Progress. Neither takes part in
 * any position or time calculation, and both start as null.
 */
namespace Evberen.XO.Utility.ProgressHandling
{
    public class NamedProgress : Progress
    {
        public NamedProgress(long minProgress, long maxProgress)
            : base(minProgress, maxProgress)
        {
        }

        public string ActionDescription
        {
            get { return actionDescription; }
            set { actionDescription = value; }
        }

        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        private string actionDescription;
        private string title;
    }
}
