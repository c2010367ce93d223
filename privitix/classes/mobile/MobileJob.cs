/*
 * Holds a job name together with its result and a comment text.
 */
namespace privitix.classes.mobile
{
    class MobileJob
    {
        public string Job { get; set; }
        public string JobResult { get; set; }
        public string JobComment { get; set; }
    }
}
