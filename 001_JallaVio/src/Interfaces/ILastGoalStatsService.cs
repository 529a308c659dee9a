using System;

namespace JallaVio.Interfaces
{
    /// <summary>
    /// Interface, which aggregates all methods require for setting/getting/deleting an entry.
    /// Number of Last Goal is 1 or 2 (...minutes)
    /// </summary>
    public interface ILastGoalStatsService
    {
        bool check(String matchId);
        void Add(String matchId);
        void Delete(String matchId);
        void Clear();
        /// <summary>
        /// Toggle returns a bool, presumably the new state for the match after flipping it.
        /// </summary>
        bool Toggle(String matchId);
    }
}
