/*
 * Tracks, in memory only, which match ids currently have their stats shown. Nothing is persisted,
 * and Clear empties the set.
 */
using JallaVio.Interfaces;
using JallaVio.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace JallaVio.Services
{
    public class LastGoalStatsService : ILastGoalStatsService
    {
        List<string> MatchIds = new List<string>();

        public LastGoalStatsService()
        {

        }

        public bool check(string matchId)
        {
            return MatchIds.Exists(x => x == matchId);
        }

        public void Add(string matchId)
        {
            if (!check(matchId))
            {
                MatchIds.Add(matchId);
            }


        }

        /// <summary>
        /// Flips the match's membership and returns true only when the id was just added, meaning
        /// the stats should now be shown.
        /// </summary>
        public bool Toggle(string matchId)
        {
            bool showStats = false;
            if (!check(matchId))
            {
                showStats = true;
                Add(matchId);
            }
            else
            {
                Delete(matchId);
            }
            return showStats;
        }

        /// <summary>
        /// Add never stores a duplicate, so removing the first occurrence removes the id
        /// completely.
        /// </summary>
        public void Delete(string matchId)
        {
            if (check(matchId))
            {
                var pos = MatchIds.IndexOf(matchId);
                MatchIds.RemoveAt(pos);
            }

        }

        public void Clear()
        {
            MatchIds.Clear();
        }
    }
}
