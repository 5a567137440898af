namespace Velnonor.Licensing.Core.SavedLogin
{
    /// <summary>
    /// A licence choice the user asked to remember for a login query.
    /// </summary>
    public class SavedLoginSelection
    {
        public Guid Id { get; set; }

        public LoginQuery LoginQuery { get; set; }
    }
}
