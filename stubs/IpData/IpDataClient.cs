// Stands in for the IpData geolocation client: no geolocation service can be reached, so every lookup fails.
namespace IpData
{
    public class IpInfo
    {
        public string City { get; set; }

        public string CountryName { get; set; }
    }

    public class IpDataClient
    {
        public IpDataClient(string apiKey)
        {
        }

        /// <summary>Always fails (a faulted task): there is no geolocation service to ask.</summary>
        public Task<IpInfo> Lookup() =>
            Task.FromException<IpInfo>(new NotSupportedException("No geolocation service is available."));
    }
}
