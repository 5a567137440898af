namespace Velnonor.Logging
{
    using System;

    /// <summary>
    /// The interface which the <see cref="ILoggerFactory"/> offers
    /// </summary>
    public interface ILoggerFactory
    {
        /// <summary>
        /// Create a new <see cref="ILogger"/> instance given a context description
        /// </summary>
        /// <param name="contextDescription">The context of the logger, that the logger is for</param>
        /// <returns>An instance of the <see cref="ILogger"/> interface</returns>
        ILogger Create(string contextDescription);

        /// <summary>
        /// Create a new <see cref="ILogger"/> instance given a type context
        /// </summary>
        /// <param name="type">The type context of the logger, that the logger is for</param>
        /// <returns>An instance of the <see cref="ILogger"/> interface</returns>
        ILogger Create(Type type);
    }
}
