/*
 * Keeps a minute setting per key and serializes the whole list to JSON with Newtonsoft.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace JallaVio.Model
{
    public class MinStatsItem
    {
        public string key { get; set; }
        /// <summary>
        /// Defaults to "10" when no minute is set.
        /// </summary>
        public string min { get; set; } = "10";
    }

    public class MinStatsModel
    {
        public List<MinStatsItem> MinStatsGames = new List<MinStatsItem>();
        public string ToJson() { return JsonConvert.SerializeObject(this); }
    }
}
