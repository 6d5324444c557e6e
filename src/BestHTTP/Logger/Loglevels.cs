namespace BestHTTP.Logger
{
    /// <summary>
    /// Loglevels, ordered by "importance".
    /// </summary>
    public enum Loglevels : byte
    {
        /// <summary>
        /// Can be used to collect all log messages.
        /// </summary>
        All,
        /// <summary>
        /// Can be used to collect informative log messages.
        /// </summary>
        Information,
        /// <summary>
        /// Can be used to collect warnings.
        /// </summary>
        Warning,
        /// <summary>
        /// Can be used to collect erronous log messages.
        /// </summary>
        Error,
        /// <summary>
        /// Can be used to collect exceptions.
        /// </summary>
        Exception,
        /// <summary>
        /// Can be used to completely disable logging.
        /// </summary>
        None
    }
}
