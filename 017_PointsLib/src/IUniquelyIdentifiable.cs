/*
 * Object identified by a read-only Guid.
 */
using System;

namespace PointsLib
{
    public interface IUniquelyIdentifiable
    {
        Guid UniqueReference { get; }
    }
}
