/*
 * Carries the file-context Guid for a client; Guid.Empty, the default value, is rejected with
 * ArgumentOutOfRangeException at construction.
 */
using System;

namespace Files.Sdk.Services {
    internal class ClientContext : IClientContext {
        public Guid Context { get; }

        public ClientContext(Guid context) {
            if (context == default) throw new ArgumentOutOfRangeException(nameof(context), "Context should not be be null");
            Context = context;
        }
    }
}
