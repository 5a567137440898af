/*
 * Finds the machine's public IP address by asking ipinfo.io, then asks ip-api.com for that
 * address's location as JSON and deserializes it into IpInfo. The address task feeds straight into
 * the location lookup, and a cancelled, faulted or unsuccessful request at either step yields
 * IpInfo.UnIdentified rather than an exception. Both requests share one static HttpClient.
 */
using Velnonor.Logging;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace InTouch.Metrics
{
    static class RegionIntrospection
    {
        /// <summary>
        /// Blocks until both requests finish, and each read sends fresh requests because nothing is
        /// cached.
        /// </summary>
        public static IpInfo CurrentRegion => GetLocation(GetIpAddress()).Result;

        private static HttpClient Client { get; } = new HttpClient();

        private static async Task<string> GetIpAddress()
        {
            return await Client.GetAsync("http://ipinfo.io/ip").ContinueWith((request) =>
            {
                if (request.IsCanceled || request.IsFaulted)
                    return null;

                var response = request.Result;

                return response.IsSuccessStatusCode ? response.Content.ReadAsStringAsync().Result : null;
            });
        }

        private static async Task<IpInfo> GetLocation(Task<string> ipTask)
        {
            var ip = await ipTask;

            // A null address means the first lookup failed, so the location request is skipped.
            if (ip == null)
                return IpInfo.UnIdentified;

            return await Client.GetAsync("http://ip-api.com/json/" + ip).ContinueWith((request) =>
            {
                if (request.IsCanceled || request.IsFaulted)
                    return IpInfo.UnIdentified;

                var response = request.Result;

                if (!response.IsSuccessStatusCode)
                    return IpInfo.UnIdentified;

                var resultString = response.Content.ReadAsStringAsync().Result;

                // Stays UnIdentified when the JSON cannot be parsed, because the empty catch
                // discards the error.
                var result = IpInfo.UnIdentified;

                try
                {
                    result = JsonConvert.DeserializeObject<IpInfo>(resultString);
                }
                catch
                {

                }

                return result;
            });
        }
    }

    class UnIdentified : IpInfo
    {
        public override string ToString() => $"Due to unknown reasons could not obtain detailed ip regional information";
    }
}
