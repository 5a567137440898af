/*
 * Holds one app's choices as a list of user entries keyed by lower-cased user name.
 * UpdateUserChoice either changes the Choice of the existing entry or appends a new one. Because
 * of that, each user appears at most once and Single finds exactly one match.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GDPR.Core.Services.Domain
{
    public class GDPRAppChoices : List<GDPRUserChoice>
    {
        private Func<string, bool> ExistsDefinitionFor => user => this.Any(item => item.User == user.ToLowerInvariant());

        internal Action<string, bool> UpdateUserChoice => (user, choice) =>
        {
            if (ExistsDefinitionFor(user)) this.Single(item => item.SameUser(user)).Choice = choice;
            else Add(new GDPRUserChoice(user.ToLowerInvariant(), choice));
        };
        
        public override bool Equals(object obj)
        {
            return obj is GDPRAppChoices && Equals((GDPRAppChoices) obj);
        }

        protected bool Equals(GDPRAppChoices other)
        {
            // Order matters: two lists with the same entries in a different order are not equal,
            // and the hash below depends on order as well.
            return Count == other.Count && this.SequenceEqual(other);
        }
        
        public override int GetHashCode()
        {
            return this.Aggregate(0, (hashCode, item) => (hashCode * 397) ^ item.GetHashCode());
        }
    }
}
