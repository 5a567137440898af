/*
 * Maps lower-cased app names to their GDPRAppChoices, giving a nested lookup by app and then by
 * user. UpdateGDPRSetting sends a choice to the existing app list or creates one, and
 * GDPRAppChoices handles the user level. ChoiceFor reads back along the same path.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GDPR.Core.Services.Domain
{
    public class GDPRSettings : Dictionary<string, GDPRAppChoices>
    {
        public Func<string, string, bool?> ChoiceFor => (app, user) =>
        {
            // Returns null when the app is unknown, and through ?. when the app exists but the
            // user has no entry. For example, ChoiceFor("Mail", "Bob") after only ("mail", "ann",
            // true) gives null.
            if (!ContainsKey(Key(app))) return null;
            return this[Key(app)].SingleOrDefault(item => item.SameUser(user))?.Choice;
        };

        private Func<string, bool> ExistsDefinitionFor => app => ContainsKey(Key(app));
        private static Func<string, string> Key => app => app.ToLowerInvariant();

        internal Action<string, string, bool> UpdateGDPRSetting => (app, user, choice) =>
        {
            if (ExistsDefinitionFor(app)) this[Key(app)].UpdateUserChoice(user, choice);
            else
            {
                var choices = new GDPRAppChoices();
                choices.UpdateUserChoice(user, choice);
                Add(Key(app), choices);
            }
        };

        public override bool Equals(object obj)
        {
            return obj is GDPRSettings && Equals((GDPRSettings) obj);
        }

        protected bool Equals(GDPRSettings other)
        {
            // Keys and values are compared in enumeration order, so equality depends on that order
            // as well as on the contents.
            return Count == other.Count && Keys.SequenceEqual(other.Keys) && Values.Count == other.Values.Count && Values.SequenceEqual(other.Values);
        }

        public override int GetHashCode()
        {
            return this.Aggregate(0, (hashCode, item) => (((hashCode * 397) ^ item.Key.GetHashCode()) * 397) ^ item.Value.GetHashCode());
        }
    }
}
