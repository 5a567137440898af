namespace Velnonor.Logging
{
    using System;

    /// <summary>
    /// The default <see cref="ILoggerFactory"/>, which creates <see cref="DefaultLogger"/> instances writing to a <see cref="DebugLogger"/>
    /// </summary>
    public sealed class DefaultLoggerFactory : ILoggerFactory
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultLoggerFactory"/> class with data protection enabled.
        /// </summary>
        public DefaultLoggerFactory()
            : this(true)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultLoggerFactory"/> class.
        /// </summary>
        /// <param name="enableDataProtection">Indicator of whether data protection should happen</param>
        public DefaultLoggerFactory(bool enableDataProtection = true)
        {
            // new DefaultLoggerFactory() binds to the parameterless constructor rather than to
            // this one, and both end up with protection on.
            EnableDataProtection = enableDataProtection;
        }

        /// <summary>
        /// Gets a value indicating whether data protection should happen
        /// </summary>
        public bool EnableDataProtection { get; }

        /// <summary>
        /// Create a new <see cref="ILogger"/> instance given a context description
        /// </summary>
        /// <param name="contextDescription">The context of the logger, that the logger is for</param>
        /// <returns>An instance of the <see cref="ILogger"/> interface</returns>
        /// <exception cref="System.ArgumentNullException">Throws if the context description is null or empty</exception>
        public ILogger Create(string contextDescription)
        {
            // This check repeats the one in DefaultLogger so the factory fails before building
            // anything.
            if (string.IsNullOrEmpty(contextDescription))
            {
                throw new ArgumentNullException("contextDescription");
            }

            // Every call builds a new DebugLogger and DefaultLogger; nothing is cached, and each
            // logger keeps the protection setting in force when it was created.
            return new DefaultLogger(new DebugLogger(), contextDescription, EnableDataProtection);
        }

        /// <summary>
        /// Create a new <see cref="ILogger"/> instance given a type context
        /// </summary>
        /// <param name="type">The type context of the logger, that the logger is for</param>
        /// <returns>An instance of the <see cref="ILogger"/> interface</returns>
        /// <exception cref="System.ArgumentNullException">Throws if the type is null</exception>
        public ILogger Create(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            // The logger stores type.FullName, so two calls with the same type give loggers with
            // the same context.
            return new DefaultLogger(new DebugLogger(), type, EnableDataProtection);
        }
    }
}
