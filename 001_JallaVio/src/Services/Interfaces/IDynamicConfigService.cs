using System.Threading.Tasks;

namespace JallaVio.Services.Interfaces
{
    /// <summary>
    /// Loads settings from the server at runtime.
    /// </summary>
    public interface IDynamicConfigService
    {
        /// <summary>
        /// Loads the dynamic configuration from the server
        /// </summary>
        /// <returns>True if loaded successfully, false otherwise</returns>
        Task<bool> Load();
    }
}
