using System.IO;
using System.Linq;
using EvteFen.Services.Interfaces;

namespace EvteFen.Services
{
    /// <summary>
    /// Reads the files bundled into the app as embedded resources.
    /// </summary>
    public class LocalStorageService : ILocalStorageService
    {
        public string Load(string jsonFileName)
        {
            var assembly = typeof(LocalStorageService).Assembly;
            var name = assembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith("." + jsonFileName))
                ?? throw new FileNotFoundException("Not bundled: " + jsonFileName);
            using (var reader = new StreamReader(assembly.GetManifestResourceStream(name)))
                return reader.ReadToEnd();
        }
    }
}
