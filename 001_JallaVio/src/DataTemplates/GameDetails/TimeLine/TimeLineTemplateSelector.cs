/*
 * Chooses the cell layout a timeline list uses for each match event. The constructor builds four
 * templates once, and OnSelectTemplate reads each item's event type and returns the matching
 * cached template, so all items of a kind share one template instance.
 */
using JallaVio.Model;
using Xamarin.Forms;

namespace JallaVio.DataTemplates.GameDetails.TimeLine
{
    public class TimeLineTemplateSelector : DataTemplateSelector
    {
        private readonly DataTemplate startGameTemplate;
        private readonly DataTemplate endGameTemplate;
        private readonly DataTemplate halfTimeTemplate;
        private readonly DataTemplate eventTemplate;
        /// <summary>
        /// Templates are built once here, so each selection reuses an existing instance instead of
        /// creating one per item.
        /// </summary>
        public TimeLineTemplateSelector()
        {
            startGameTemplate = new DataTemplate(typeof(StartGameCell));
            endGameTemplate = new DataTemplate(typeof(EndGameCell));
            halfTimeTemplate = new DataTemplate(typeof(HalfTimeCell));
            eventTemplate = new DataTemplate(typeof(EventCell));
        }
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Anything that is not a StatItem_TimeLine, null included, gets null instead of a
            // template.
            var timeLineItem = item as StatItem_TimeLine;
            if (timeLineItem == null)
                return null;

            switch (timeLineItem.EventType)
            {
                case App.StatTimeLineType.StartGame:
                    {
                        return startGameTemplate;
                    }
                case App.StatTimeLineType.EndGame:
                    {
                        return endGameTemplate;
                    }
                case App.StatTimeLineType.HalfTime:
                    {
                        return halfTimeTemplate;
                    }
                // These six in-game event types all share the one generic event cell.
                case App.StatTimeLineType.Goal:
                case App.StatTimeLineType.Substitution:
                case App.StatTimeLineType.YellowCard:
                case App.StatTimeLineType.YellowRedCard:
                case App.StatTimeLineType.RedCard:
                case App.StatTimeLineType.Corner:
                    {
                        return eventTemplate;
                    }
                // Any event type not listed above falls back to the end-of-game cell.
                default:
                    {
                        return endGameTemplate;
                    }
            }
        }
    }
}
