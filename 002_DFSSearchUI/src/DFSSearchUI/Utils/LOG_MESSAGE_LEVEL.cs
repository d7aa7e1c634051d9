/*
 * Log severity levels numbered from 0 for debug up to 3 for error.
 */
namespace DFSSearchUI.Utils;
internal enum LOG_MESSAGE_LEVEL
{
    LOG_MESSAGE_LEVEL_DEBUG = 0,
    LOG_MESSAGE_LEVEL_INFO = 1,
    LOG_MESSAGE_LEVEL_WARN = 2,
    LOG_MESSAGE_LEVEL_ERROR = 3,
}
