/*
 * Pairs a readable and writable network security type with a password that has only a getter,
 * beside a separate SetPassword method.
 */
namespace GarroDex.Net
{

    using GarroDex.Interfaces;

    internal class NetworkSecurityImplementer : INetworkSecurity
    {
        private GarroDexApiSingleton the_api;
        private SecurityType security;
        private string private_password;

        internal NetworkSecurityImplementer(GarroDexApiSingleton api)
        {
            the_api = api;
        }

        /// <summary>
        /// Without the API the security type stays at its enumeration's zero value, the same as
        /// with the API constructor.
        /// </summary>
        internal NetworkSecurityImplementer()
        {
        }

        public virtual SecurityType Security
        {
            get
            {
                return this.security;
            }
            set
            {
                this.security = value;
            }
        }


        public virtual string Password
        {
            get
            {
                return private_password;
            }
        }

        public virtual void SetPassword(string password)
        {
        }

    }
}
