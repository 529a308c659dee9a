/*
 * Picks the cell layout for each row of a Xamarin.Forms list showing team comparison stats, based
 * on the item's stat type. The two templates are created once in the constructor and shared by
 * every selection.
 */
using JallaVio;
using JallaVio.Model;
using Xamarin.Forms;

namespace JallaVio.DataTemplates.GameDetails.TeamsComparison
{
    public class TeamsComparisonTemplateSelector : DataTemplateSelector
    {
        readonly DataTemplate absoluteTemplate;
        readonly DataTemplate percentTemplate;

        /// <summary>
        /// Building both templates here means each row reuses the same instances instead of
        /// creating new ones.
        /// </summary>
        public TeamsComparisonTemplateSelector()
        {
            absoluteTemplate = new DataTemplate(typeof(TeamsComparisonAbsoluteCell));
            percentTemplate = new DataTemplate(typeof(TeamsComparisonPercentCell));
        }

        protected override DataTemplate OnSelectTemplate (object item, BindableObject container)
        {
            StatItem_TeamsComparison teamsComparison = item as StatItem_TeamsComparison;

            // Any item that isn't a StatItem_TeamsComparison, including null, gets no template.
            if (teamsComparison == null)
            {
                return null;
            }

            switch (teamsComparison.StatType)
            {
                // Only the Empty stat type gets the absolute cell; every other value falls through
                // to the percent cell.
                case App.StatTeamsComparisonType.Empty:
                {
                    return absoluteTemplate;
                }

                default:
                {
                    return percentTemplate;
                }
            }
        }
    }
}
