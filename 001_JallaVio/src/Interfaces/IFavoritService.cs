using JallaVio.Model;
using JallaVio.Model.REST;
using System.Collections.Generic;

namespace JallaVio.Interfaces
{
    /// <summary>
    /// Interface to using the Preferences.set and .get
    /// </summary>
    public interface IFavoritService
    {
        /// <summary>
        /// Single favourites are keyed by game id; combinations are stored as lists and removed by
        /// list index.
        /// </summary>
        void AddSingleGame(string gameId, GameItem item);
        void DelSingleGame(string gameId);

        void AddCombiGames(List<FavoritItem> listFavItems);
        void DelCombiGames(int index);

        string ToJson();

        /// <summary>
        /// Returns all favorit game ids inside a string list
        /// </summary>
        /// <returns>The all game ids as list.</returns>
        List<string> GetAllGameIdsAsList();

        List<List<FavoritItem>> GetCombiGames();
        List<FavoritItem> GetSingleGames();
        void showAddDialog();
        void showDelDialog();

        /// <summary>
        /// Builds the payload sent to the server to fetch favourite games.
        /// </summary>
        string GetRequestJsonString();
    }
}
