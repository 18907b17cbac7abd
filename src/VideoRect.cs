namespace NetSDKCS.Control
{
    /// <summary>
    /// Plain mutable holder with no validation, so Hour, StartPoint and EndPoint may be any int,
    /// and ordering is not enforced.
    /// </summary>
    class VideoRect
    {
        public VideoRect() { }

        /// <summary>
        /// Hour value
        /// </summary>
        public int Hour { get; set; }

        /// <summary>
        /// Start value
        /// </summary>
        public int StartPoint { get; set; }

        /// <summary>
        /// End value
        /// </summary>
        public int EndPoint { get; set; }
    }
}
