/*
 * Declares raw HTTP access by route key that returns response bodies as strings; every verb takes
 * an optional API version value.
 */
using System;
using System.Threading.Tasks;

namespace JallaVio.Interfaces
{
    /// <summary>
    /// Interface for using the LivtipApi
    /// </summary>
    public interface IRemoteRepository
	{
        /// <summary>
        /// Besides the separate PostHttpAsync, this method has its own post flag.
        /// </summary>
        Task<string> GetHttpAsync(string routeKey, string data = "", bool post = false, string restXApiVersion = null);

        Task<string> PostHttpAsync(string routeKey, string data, string restXApiVersion = null);

		Task<String> LoginPostHttpAsync(String routeKey, String data, string restXApiVersion = null);

        Task<string> PutHttpAsync(string routeKey, string data, string restXApiVersion = null);
    }
}
