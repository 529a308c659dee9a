namespace EvteFen.Services.Interfaces
{
    /// <summary>
    /// Reads bundled file text by full file name, extension included.
    /// </summary>
    public interface ILocalStorageService
    {
        /// <summary>
        /// Gets the file content from file
        /// </summary>
        /// <param name="jsonFileName">The file name also includes the file extension e.g. config.json</param>
        /// <returns>Returns the file content</returns>
        string Load(string jsonFileName);
    }
}
