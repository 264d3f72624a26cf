/*
 * A static wrapper over one NLog logger, fetched once in the static constructor. Each method
 * passes its message template and arguments through at the matching level. GetCurrentClassLogger
 * runs inside this class, so every entry is logged under this class's name rather than the
 * caller's.
 */
using System;
using NLog;

namespace BraviRa.Objects.Models.Logger;

public static class Logger
{
    #region Logger

    private static readonly NLog.Logger _logger;

    static Logger()
    {
        _logger = LogManager.GetCurrentClassLogger();
    }

    #endregion

    #region Public Methods

    public static void Info(string msg, params object[] args)
    {
        _logger.Info(msg, args);
    }

    public static void Warn(string msg, params object[] args)
    {
        _logger.Warn(msg, args);
    }

    public static void Error(string msg, params object[] args)
    {
        _logger.Error(msg, args);
    }

    public static void Error(Exception e, string msg, params object[] args)
    {
        _logger.Error(e, msg, args);
    }

    public static void Trace(string msg, params object[] args)
    {
        _logger.Trace(msg, args);
    }

    #endregion
}
