using System;

namespace NetSDKCS.Control
{
    /// <summary>
    /// Custom event parameters of the Progress event.
    /// </summary>
    public class ProgressEventargs : EventArgs
    {
        /// <summary>
        /// Written only by the constructor, so each event argument reports one fixed time for its
        /// whole lifetime.
        /// </summary>
        private DateTime m_Time;
        /// <summary>
        /// Time of the mouse pointing to a position
        /// </summary>
        public DateTime Time
        {
            // Read-only for handlers; changing the reported time requires raising a new event with
            // new arguments.
            get { return m_Time; }
        }

        /// <summary>
        /// Initialize Progress event parameters
        /// </summary>
        /// <param name="time">Time of the mouse pointing to a position</param>
        public ProgressEventargs(DateTime time)
        {
            // DateTime is a value type, so later changes to the caller's variable cannot alter
            // this stored time.
            this.m_Time = time;
        }
    }

    /// <summary>
    /// Progress event processing function declaration
    /// </summary>
    /// <param name="sender">Event source</param>
    /// <param name="args">Custom event parameters</param>
    public delegate void ProgressEventHandle(object sender, ProgressEventargs args);
}
