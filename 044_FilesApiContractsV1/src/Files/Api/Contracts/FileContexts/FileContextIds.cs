/*
 * Exposes a fixed Guid named Fonts as a static readonly field, placed outside the V1 namespace.
 */
using System;

namespace Files.Api.Contracts.FileContexts
{
    public static class FileContextIds
    {
        public static readonly Guid Fonts = new Guid("953B2D38-BF27-457B-8B9D-03942261665B");
    }
}
