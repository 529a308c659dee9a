/*
 * Checks CacheManager over a RealmDatabaseService: a saved value is valid within its time,
 * readable through a second manager, and empty once cleared.
 */
using JallaVio.Helper;
using JallaVio.Services;
using Xunit;

namespace JallaVio.Tests
{
    public class CacheManagerTests
    {
        [Fact]
        public void A_cached_value_is_valid_for_its_time_and_gone_once_cleared()
        {
            var cache = new CacheManager(new RealmDatabaseService());
            // Cleared first because the store outlives a single manager, as the second manager
            // reading [1] shows; a missing value reads as an empty string.
            cache.ClearCache("LiveGames");
            Assert.False(cache.IsCacheValid("LiveGames", 60));
            Assert.Equal("", cache.ReadFromCache("LiveGames"));

            cache.SaveToCache("LiveGames", "[1]");

            Assert.True(cache.IsCacheValid("LiveGames", 60));
            // Right after saving, a validity of 0 seconds fails while 60 seconds holds.
            Assert.False(cache.IsCacheValid("LiveGames", 0));
            Assert.Equal("[1]", new CacheManager(new RealmDatabaseService()).ReadFromCache("LiveGames"));

            cache.ClearCache("LiveGames");
            Assert.False(cache.IsCacheValid("LiveGames", 60));
            Assert.Equal("", cache.ReadFromCache("LiveGames"));
        }
    }
}
