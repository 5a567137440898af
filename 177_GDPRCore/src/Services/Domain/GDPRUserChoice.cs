/*
 * Stores one user's choice and lower-cases the user name on construction, including when
 * Newtonsoft.Json deserializes through the marked constructor. SameUser lower-cases its argument
 * too, so "Ann" and "ann" match. Choice can be set only inside this assembly.
 */
using Newtonsoft.Json;

namespace GDPR.Core.Services.Domain
{
    public class GDPRUserChoice
    {
        public string User { get; }

        public bool Choice { get; internal set; }

        public bool SameUser(string user)
        {
            return User == Invariant(user);
        }

        [JsonConstructor]
        public GDPRUserChoice(string user, bool choice)
        {
            // A null user throws here, because ToLowerInvariant is called on it.
            User = Invariant(user);
            Choice = choice;
        }

        private static string Invariant(string user) => user.ToLowerInvariant();

        public override bool Equals(object obj)
        {
            return obj is GDPRUserChoice && Equals((GDPRUserChoice) obj);
        }

        protected bool Equals(GDPRUserChoice other)
        {
            return User == other.User && Choice == other.Choice;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return ((User != null ? User.GetHashCode() : 0) * 397) ^ Choice.GetHashCode();
            }
        }
    }
}
