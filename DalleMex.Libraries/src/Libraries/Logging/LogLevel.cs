/*
 * Levels are bit flags combined with |, so DEBUG | ERROR is 5, and NONE is 0.
 */
using System;

namespace DalleMex.Libraries.Logging
{
    [Flags]
    public enum LogLevel
    {
        NONE = 0,
        DEBUG = 1,
        WARNING = 2,
        ERROR = 4
    }
}
