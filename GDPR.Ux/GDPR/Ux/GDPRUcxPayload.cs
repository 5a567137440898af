using System.Collections.Generic;

namespace GDPR.Ux
{
    /// <summary>
    /// What the consent request is about: the apps it applies to and the page that explains the programme.
    /// </summary>
    public class GDPRUcxPayload
    {
        public IReadOnlyCollection<string> Apps { get; }

        public string Url { get; }

        public GDPRUcxPayload(string[] apps, string url)
        {
            Apps = apps;
            Url = url;
        }
    }
}
