namespace GalvoTia.Utilities.Logger
{
    /// <summary>
    /// A line is written when its level is at least the level given to Logger.Initialize.
    /// </summary>
    public enum eLogLevel
    {
        LEVEL_All = 0,
        LogDebug,
        LogError,
        ERROR = LogError,
        LEVEL_ERROR = LogError
    }

    public enum eFileCreationMode
    {
        AppendIfExists
    }
}
