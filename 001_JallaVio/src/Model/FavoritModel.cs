/*
 * Holds saved favorites, both single games and combinations of games, and serializes the whole
 * object to JSON with Newtonsoft.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace JallaVio.Model
{
    public class FavoritItem
    {
        public string key { get; set; }
        /// <summary>
        /// Starts as "0:0" until a score is saved.
        /// </summary>
        public string scoreSaved { get; set; } = "0:0";
        public DateTime createDate { get; set; }
    }

    public class FavoritModel
    {
        public List<FavoritItem> SingleGames = new List<FavoritItem>();
        /// <summary>
        /// Each inner list is one combination of items.
        /// </summary>
        public List<List<FavoritItem>> CombiGames = new List<List<FavoritItem>>();
        public string ToJson() { return JsonConvert.SerializeObject(this); }
    }
}
