/*
 * Pairs a start and end time; nothing checks that start precedes end.
 */
using System;

namespace NetSDKCS.Control
{
    public class VideoTime
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
    }
}
