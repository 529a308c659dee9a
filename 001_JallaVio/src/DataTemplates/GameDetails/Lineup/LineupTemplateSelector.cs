/*
 * Supplies cells for the lineup list: one HomeAwayPlayerCell template is built in the constructor
 * and reused for every StatItems_Lineup item.
 */
using JallaVio.Model;
using Xamarin.Forms;

namespace JallaVio.DataTemplates.GameDetails.Lineup
{
    public class LineupTemplateSelector : DataTemplateSelector
    {
        private readonly DataTemplate homeAwayPlayerTemplate;

        public LineupTemplateSelector()
        {
            this.homeAwayPlayerTemplate = new DataTemplate(typeof(HomeAwayPlayerCell));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {

            if (item is StatItems_Lineup)
            {
                return this.homeAwayPlayerTemplate;
            }
            // Any other item type gets null, so no template is chosen for it.
            return null;
        }
    }
}
