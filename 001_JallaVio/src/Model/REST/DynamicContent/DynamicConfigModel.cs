namespace JallaVio.Model.REST.DynamicContent
{
    /// <summary>
    /// The versioned configuration the backend hands the app.
    /// </summary>
    public class DynamicConfigModel
    {
        public int Version { get; set; }
        public TrialModeConfig TrialMode { get; set; }
    }

    public class TrialModeConfig
    {
        /// <summary>Length of the trial in minutes.</summary>
        public int time { get; set; }
    }
}
