/*
 * Holds a release's id, its date with UTC offset, and description.
 */
using System;

namespace InTouch.Domain
{
    public class Release
    {
        public int Id { get; set; }
        public DateTimeOffset Date { get; set; }
        public string Description { get; set; }
    }
}
