namespace Velnonor.Logging
{
    using System;

    /// <summary>
    /// The default logger for this guidance.
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// Internal logger factory, preset with the <see cref="DefaultLoggerFactory"/>, but can be customised with the <see cref="Initialize"/> method.
        /// </summary>
        private static ILoggerFactory _loggerFactory = new DefaultLoggerFactory();

        /// <summary>
        /// Logger accessor using an instance of a <see cref="Type"/>
        /// </summary>
        /// <param name="type">The type instance to use.</param>
        /// <returns>Instance of <see cref="ILogger"/></returns>
        public static ILogger For(Type type)
        {
            // This asks the factory in place at call time; loggers created before Initialize stay
            // on the old factory.
            return _loggerFactory.Create(type);
        }

        /// <summary>
        /// Logger accessor using an instance of an object
        /// </summary>
        /// <param name="instance">The instance of an object to use.</param>
        /// <returns>Instance of <see cref="ILogger"/></returns>
        public static ILogger For(object instance)
        {
            // A null instance throws NullReferenceException here, before the factory sees it. The
            // runtime type is used, so a subclass gets its own context.
            return For(instance.GetType());
        }

        /// <summary>
        /// Logger accessor using a context description
        /// </summary>
        /// <remarks>
        /// This keeps backwards compatibility with older logger factories
        /// </remarks>
        /// <param name="contextDescription">The context description to use.</param>
        /// <returns>Instance of <see cref="ILogger"/></returns>
        public static ILogger For(string contextDescription)
        {
            // Null or empty descriptions reach the factory, and the default factory throws
            // ArgumentNullException for them.
            return _loggerFactory.Create(contextDescription);
        }

        /// <summary>
        /// Initializer for the <see cref="Log"/> if customization of the <see cref="ILoggerFactory"/> is needed
        /// </summary>
        /// <param name="factory">An instance of an <see cref="ILoggerFactory"/> seam</param>
        /// <param name="enableDataProtection">Indicator of whether data protection should  be enabled</param>
        public static void Initialize(ILoggerFactory factory, bool enableDataProtection)
        {
            // enableDataProtection applies only when factory is null and a new
            // DefaultLoggerFactory is built; a supplied factory keeps its own setting.
            _loggerFactory = factory ?? (new DefaultLoggerFactory(enableDataProtection));
        }
    }
}
