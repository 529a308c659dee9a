using System.Collections.Generic;
using JallaVio.Model.REST;
using Xamarin.Forms;

namespace JallaVio.DataTemplates.UpcomingGames
{
    /// <summary>
    /// Gives every upcoming game the same cell and, before the cell binds, fills the three form
    /// boxes of both teams from the game's last results, coloured as on the detail card.
    /// </summary>
    public class UpcomingGameSelector : DataTemplateSelector
    {
        readonly DataTemplate upcomingDataTemplate = new DataTemplate(typeof(UpcomingGameViewCell));

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var game = item as UpcomingModel;
            if (game == null)
            {
                return null;
            }
            FillStanding(game.ViewStandingHome, game.Standing.Home);
            FillStanding(game.ViewStandingAway, game.Standing.Away);
            return upcomingDataTemplate;
        }

        // A team with fewer results keeps the remaining boxes hidden.
        static void FillStanding(StandingDeatilViewObj standing, List<StandingItemsModel> results)
        {
            if (results.Count > 0)
            {
                (standing.Match1Color, standing.Match1TextColor) = BoxColors(results[0].Status);
                standing.Match1Text = results[0].Status;
                standing.ShowMatch1 = true;
            }
            if (results.Count > 1)
            {
                (standing.Match2Color, standing.Match2TextColor) = BoxColors(results[1].Status);
                standing.Match2Text = results[1].Status;
                standing.ShowMatch2 = true;
            }
            if (results.Count > 2)
            {
                (standing.Match3Color, standing.Match3TextColor) = BoxColors(results[2].Status);
                standing.Match3Text = results[2].Status;
                standing.ShowMatch3 = true;
            }
        }

        // Win green, draw yellow, loss red (with white text).
        static (string color, string textColor) BoxColors(string status)
        {
            if (status == "w")
            {
                return ("#89FE71", "#000000");
            }
            if (status == "d")
            {
                return ("#F1C40F", "#000000");
            }
            return ("#E74C3C", "#FFFFFF");
        }
    }
}
