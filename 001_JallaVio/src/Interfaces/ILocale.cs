namespace JallaVio.Interfaces
{
    /// <summary>
    /// Interface for get the local language
    /// </summary>
	public interface ILocale
    {
        /// <summary>
        /// Reads the device language; SetLocale applies it.
        /// </summary>
        string GetCurrent();

        void SetLocale();
    }
}
