/*
 * Keeps an in-memory list of match ids, each with a minute string, for which minute stats are
 * shown. Toggle adds a match with the default "10" or removes it. Update replaces the minute of a
 * match that is already present, and checkMin reads the minute back.
 */
using System.Collections.Generic;
using JallaVio.Interfaces;
using JallaVio.Model;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace JallaVio.Services
{
    public class MinuteStatsService : IMinuteStatsService
    {
        public MinuteStatsService()
        {

        }

        MinStatsModel minStatsModel = new MinStatsModel();

        public bool check(string matchId)
        {
            return minStatsModel.MinStatsGames.Exists(obj => obj.key == matchId);
        }

        /// <summary>
        /// Returns "10" when the match is absent. Add prevents duplicate keys, so at most one item
        /// can match.
        /// </summary>
        public string checkMin(string matchId)
        {
            string min = "10";

            if (minStatsModel.MinStatsGames.Exists(obj => obj.key == matchId))
            {


                minStatsModel.MinStatsGames.ForEach((item) =>
                {
                    if (item.key == matchId)
                    {
                        min = item.min;
                    }
                });
            }
            return min;
        }

        public void Add(string matchId, string min)
        {
            if (!minStatsModel.MinStatsGames.Exists(obj => obj.key == matchId))
            {
                minStatsModel.MinStatsGames.Add(new MinStatsItem { key = matchId, min = min });
            }

        }

        /// <summary>
        /// Returns true when the match was added with minute "10", and false when it was removed.
        /// </summary>
        public bool Toggle(string matchId)
        {
            bool showStats = false;
            if (!minStatsModel.MinStatsGames.Exists(obj => obj.key == matchId))
            {
                showStats = true;
                Add(matchId, "10");
            }
            else
            {
                Delete(matchId);
            }
            return showStats;
        }

        /// <summary>
        /// Replaces the entry by deleting it and adding it again, which moves it to the end of the
        /// list. Returns false and adds nothing for an unknown match.
        /// </summary>
        public bool Update(string matchId, string min)
        {
            bool existKey = false;
            if (minStatsModel.MinStatsGames.Exists(obj => obj.key == matchId))
            {
                existKey = true;
                Delete(matchId);
                Add(matchId, min);
            }
            return existKey;
        }

        public void Delete(string matchId)
        {
            minStatsModel.MinStatsGames.RemoveAll(obj => obj.key == matchId);
        }

        public void Clear()
        {
            minStatsModel.MinStatsGames.Clear();
        }
    }
}
