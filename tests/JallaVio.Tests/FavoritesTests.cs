/*
 * Checks that favourites survive in the Realm store under the "FavoritJson" key, so that a second
 * FavoritService on a new RealmDatabaseService reads back what the first one wrote. Each test
 * starts from a store with that key deleted. The tests cover adding, deleting, the request JSON
 * built from the keys, and dropping entries older than a day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JallaVio.Interfaces;
using JallaVio.Model;
using JallaVio.Model.REST;
using JallaVio.Services;
using Newtonsoft.Json;
using Xunit;

namespace JallaVio.Tests
{
    public class FavoritesTests
    {
        /// <summary>
        /// Holds only what the saved score text needs, the score and the timer minute: minute 7
        /// with "1-0" is saved as "07' - 1-0".
        /// </summary>
        static GameItem Game(string id, long minute, string score) => new GameItem { Id = id, Ss = score, Timer = new TimerModel { Tm = minute } };

        static IDatabase FreshDatabase()
        {
            var database = new RealmDatabaseService();
            // The store lives in the test process's home folder and is shared by all tests, so
            // favourites left by an earlier test are removed first.
            database.DeleteDBValue("FavoritJson");
            return database;
        }

        [Fact]
        public void Favourites_are_stored_and_read_back_by_a_new_service()
        {
            var favorites = new FavoritService(FreshDatabase());
            favorites.AddSingleGame("101", Game("101", 7, "1-0"));
            // A second add for key "101" adds no entry and keeps the first score: one single is
            // read back, still at minute 7 with "1-0".
            favorites.AddSingleGame("101", Game("101", 30, "2-0"));
            favorites.AddCombiGames(new List<FavoritItem> { new FavoritItem { key = "201" }, new FavoritItem { key = "202" } });

            // A new service on a new database instance can only see what went through the store,
            // not what the first service held in memory.
            var readBack = new FavoritService(new RealmDatabaseService());

            var single = Assert.Single(readBack.GetSingleGames());
            Assert.Equal("101", single.key);
            Assert.Equal("07' - 1-0", single.scoreSaved);
            Assert.Equal(new[] { "201", "202" }, readBack.GetCombiGames().Single().Select(i => i.key));
            // The request lists single keys first, then each combination's keys in order, all in
            // one flat array.
            Assert.Equal("{\"matches\": [\"101\",\"201\",\"202\"]}", readBack.GetRequestJsonString());
        }

        [Fact]
        public void Removed_favourites_stay_removed()
        {
            var favorites = new FavoritService(FreshDatabase());
            favorites.AddSingleGame("1", Game("1", 10, "0-0"));
            favorites.AddSingleGame("2", Game("2", 20, "0-1"));
            favorites.AddCombiGames(new List<FavoritItem> { new FavoritItem { key = "3" } });
            favorites.AddCombiGames(new List<FavoritItem> { new FavoritItem { key = "4" } });

            favorites.DelSingleGame("1");
            // Combinations are deleted by position, so index 0 removes the combination with "3"
            // and leaves the one with "4".
            favorites.DelCombiGames(0);

            var readBack = new FavoritService(new RealmDatabaseService());
            Assert.Equal(new[] { "2", "4" }, readBack.GetAllGameIdsAsList());
        }

        [Fact]
        public void Favourites_older_than_a_day_are_pruned_from_the_request_and_the_store()
        {
            var database = FreshDatabase();
            // These dates lie just beyond and just within a 24-hour limit, one minute over a day
            // and 23 hours back.
            var old = DateTime.UtcNow.AddDays(-1).AddMinutes(-1);
            var fresh = DateTime.UtcNow.AddHours(-23);
            var stored = new FavoritModel
            {
                SingleGames = { new FavoritItem { key = "old", createDate = old }, new FavoritItem { key = "new", createDate = fresh } },
                CombiGames =
                {
                    new List<FavoritItem> { new FavoritItem { key = "c1", createDate = old }, new FavoritItem { key = "c2", createDate = fresh } },
                    new List<FavoritItem> { new FavoritItem { key = "c3", createDate = fresh }, new FavoritItem { key = "c4", createDate = old } },
                },
            };
            // The model is written as JSON straight to the store, which is the only way to give
            // entries a creation date in the past.
            database.UpdateDBValue("FavoritJson", stored.ToJson());

            var favorites = new FavoritService(database);

            // A combination expires by the date of its first game.
            Assert.Equal("{\"matches\": [\"new\",\"c3\",\"c4\"]}", favorites.GetRequestJsonString());
            // The store itself holds the pruned model: "old" is gone, c1/c2 is dropped because c1
            // is old, and c3/c4 stays although c4 is old.
            var readBack = JsonConvert.DeserializeObject<FavoritModel>(database.ReadDBValue("FavoritJson"));
            Assert.Equal(new[] { "new" }, readBack.SingleGames.Select(i => i.key));
            Assert.Equal(new[] { "c3", "c4" }, readBack.CombiGames.Single().Select(i => i.key));
        }
    }
}
