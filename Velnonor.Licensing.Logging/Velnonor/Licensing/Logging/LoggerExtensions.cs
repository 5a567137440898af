using System;
using System.Runtime.CompilerServices;
using Serilog;

namespace Velnonor.Licensing.Logging
{
    public static class LoggerExtensions
    {
        /// <summary>
        /// Adds where the entry is written from (member, file, line) and, when given, the type of
        /// the exception being logged.
        /// </summary>
        public static ILogger Here(this ILogger logger, Exception? exception = null,
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string sourceFilePath = "",
            [CallerLineNumber] int sourceLineNumber = 0)
        {
            var result = logger
                .ForContext("MemberName", memberName)
                .ForContext("FilePath", sourceFilePath)
                .ForContext("LineNumber", sourceLineNumber);

            return exception is null ? result : result.ForContext("ExceptionType", exception.GetType().FullName);
        }
    }
}
