using System.IO;
using EvteFen.Services.Interfaces;

namespace EvteFen.Services
{
    /// <summary>
    /// Reads the files bundled into the app as embedded resources named by their file names.
    /// </summary>
    public class LocalStorageService : ILocalStorageService
    {
        public string Load(string jsonFileName)
        {
            var stream = typeof(LocalStorageService).Assembly.GetManifestResourceStream(jsonFileName)
                ?? throw new FileNotFoundException("Not bundled: " + jsonFileName);
            using (var reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }
    }
}
