/*
 * Holds one activity record as four string properties; the two-argument constructor sets only
 * ActivityType and ActivityDetails, leaving ActID and ActivityDateTime null.
 */
using System.Web;

namespace bravador
{
    public class ActivityLog
    {
        public string ActID { get; set; }
        public string ActivityType { get; set; }
        public string ActivityDateTime { get; set; }
        public string ActivityDetails { get; set; }

        public ActivityLog()
        {

        }

        public ActivityLog(string ActivityType, string ActivityDetails)
        {
            this.ActivityType = ActivityType;
            this.ActivityDetails = ActivityDetails;
        }
    }
}
