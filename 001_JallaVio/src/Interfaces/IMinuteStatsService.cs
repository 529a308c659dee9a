using System;
namespace JallaVio.Interfaces
{
    /// <summary>
    /// Interface, which aggregates all methods require for setting/getting an entry Minutes.
    /// Number of Minutes is 1 or 2 (...minutes)
    /// </summary>
    public interface IMinuteStatsService
    {
        bool check(String matchId);
        /// <summary>
        /// checkMin returns the stored minute value for a match, and Update reports whether it
        /// changed an entry.
        /// </summary>
        String checkMin(String matchId);
        void Add(String matchId, String min);
        void Delete(String matchId);
        void Clear();
        bool Toggle(String matchId);
        bool Update(String matchId, String min);
    }
}
