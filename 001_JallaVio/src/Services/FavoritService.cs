/*
 * Keeps the user's favourite games: single games keyed by game id, and combi groups stored as
 * lists of items. The whole FavoritModel lives in memory and is written as JSON to the database
 * value "FavoritJson" after each change. The database constructor reads that value back first.
 * GetAllGameIdsAsList collects the ids of favourites created within the last day and deletes older
 * ones. GetRequestJsonString wraps that list for a request, so building a request also prunes the
 * stored favourites.
 */
using Acr.UserDialogs;
using JallaVio.Interfaces;
using JallaVio.Model;
using JallaVio.Model.REST;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace JallaVio.Services
{
    public class FavoritService : IFavoritService
    {
        private readonly IDatabase databaseService;
        /// <summary>
        /// Leaves the database unset and keeps an empty model, without reading any stored
        /// favourites.
        /// </summary>
        public FavoritService()
        {
        }

        private FavoritModel favoritModel = new FavoritModel();

        public FavoritService(IDatabase database)
        {
            databaseService = database;
            ReadFromDB();
        }

        /// <summary>
        /// Keeps the empty default model when no value, or only a blank one, is stored.
        /// </summary>
        void ReadFromDB()
        {
            string JsonString = databaseService.ReadDBValue("FavoritJson");
            if (!String.IsNullOrWhiteSpace(JsonString))
            {
                favoritModel = JsonConvert.DeserializeObject<FavoritModel>(JsonString);
            }

        }

        void WriteToDB()
        {
            databaseService.UpdateDBValue("FavoritJson", favoritModel.ToJson());
        }

        /// <summary>
        /// Adds nothing when the id is already present. The saved score text joins the two-digit
        /// minute and Ss: a Tm of 7 gives "07' - " followed by Ss.
        /// </summary>
        public void AddSingleGame(string gameId, GameItem item)
        {

            if (!favoritModel.SingleGames.Exists(obj => obj.key == gameId))
            {
                string minute = item.Timer.Tm.ToString("00") + "'";

                favoritModel.SingleGames.Add(new FavoritItem { key = gameId, createDate = DateTime.UtcNow, scoreSaved = minute + " - " + item.Ss });
                WriteToDB();
            }
        }

        public void DelSingleGame(string gameId)
        {
            favoritModel.SingleGames.RemoveAll(obj => obj.key == gameId);
            WriteToDB();
        }

        /// <summary>
        /// Takes the group's position in CombiGames, not a game id.
        /// </summary>
        public void DelCombiGames(int index)
        {
            favoritModel.CombiGames.RemoveAt(index);
            WriteToDB();
        }

        /// <summary>
        /// Each item on the caller's objects gets the current UTC time as its creation date. The
        /// group is then added as one new list, so the one-day expiry treats the group as a whole.
        /// </summary>
        public void AddCombiGames(List<FavoritItem> listFavItems)
        {
            List<FavoritItem> newFavItems = new List<FavoritItem>();

            listFavItems.ForEach((item) =>
            {
                item.createDate = DateTime.UtcNow;
                newFavItems.Add(item);
            });
            favoritModel.CombiGames.Add(newFavItems);
            WriteToDB();
        }

        public string ToJson()
        {
            return favoritModel.ToJson();
        }

        public List<string> GetAllGameIdsAsList()
        {
            List<string> gameIdList = new List<string>();
            List<string> gameIdListToDelete = new List<string>();
            List<int> combiGameIndexToDelete = new List<int>();
            int index = 0;

            // Anything created more than 24 hours before now counts as expired. A combi group is
            // judged by its first item's date only, and an expired group contributes no ids.
            DateTime clearDate = DateTime.UtcNow.AddDays(-1);

            favoritModel.SingleGames.ForEach((item) =>
            {
                if (item.createDate >= clearDate)
                {
                    gameIdList.Add(item.key);
                }
                else
                {
                    gameIdListToDelete.Add(item.key);
                }
            });

            favoritModel.CombiGames.ForEach((combi) =>
            {
                if (combi[0].createDate >= clearDate)
                {
                    combi.ForEach((item) =>
                    {
                        gameIdList.Add(item.key);
                    });
                }
                else
                {
                    combiGameIndexToDelete.Add(index);
                }
                index++;
            });

            gameIdListToDelete.ForEach((item) =>
            {
                DelSingleGame(item);
            });

            // Indexes are collected in ascending order, so they are reversed before removal.
            // Removing index 2 before index 0 keeps index 0 pointing at the same group. Each
            // deletion writes the model to the database again.
            combiGameIndexToDelete.Reverse();
            combiGameIndexToDelete.ForEach((item) =>
            {
                DelCombiGames(item);
            });

            return gameIdList;
        }

        public List<List<FavoritItem>> GetCombiGames()
        {
            return favoritModel.CombiGames;
        }

        public List<FavoritItem> GetSingleGames()
        {
            return favoritModel.SingleGames;
        }

        public string GetRequestJsonString()
        {
            // Produces an object of the form {"matches": ["id1", ...]}.
            return "{\"matches\": " + Newtonsoft.Json.JsonConvert.SerializeObject(GetAllGameIdsAsList()) + "}";
        }

        public void showAddDialog()
        {
            var Toast_Config = new ToastConfig(TranslationTables.Translate("FavoritAdded"));
            Toast_Config.SetDuration(3000);
            Toast_Config.Position = ToastPosition.Bottom;
            Toast_Config.BackgroundColor = Color.FromHex("#000000");
            Toast_Config.MessageTextColor = Color.FromHex("#8FFF00");
            Toast_Config.Action = new ToastAction().SetText("OK").SetTextColor(Color.FromHex("#8FFF00"));

            if (Device.RuntimePlatform == "iOS")
            {
                Toast_Config.Icon = "Favorit.png";
            }
            UserDialogs.Instance.Toast(Toast_Config);
        }

        public void showDelDialog()
        {
            var Toast_Config = new ToastConfig(TranslationTables.Translate("FavoritRemoved"));
            Toast_Config.SetDuration(3000);
            Toast_Config.Position = ToastPosition.Bottom;
            Toast_Config.BackgroundColor = Color.FromHex("#000000");
            Toast_Config.MessageTextColor = Color.FromHex("#8FFF00");
            Toast_Config.Action = new ToastAction().SetText("OK").SetTextColor(Color.FromHex("#8FFF00"));

            if (Device.RuntimePlatform == "iOS")
            {
                Toast_Config.Icon = "Favorit.png";
            }
            UserDialogs.Instance.Toast(Toast_Config);
        }
    }
}
