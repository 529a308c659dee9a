/*
 * One timeline entry: an App.StatTimeLineType value, an icon source string, a time and a message.
 */
using System;

namespace JallaVio.Model
{
    public class StatItem_TimeLine
    {
        public App.StatTimeLineType EventType { get; set; }
        public String EventIconSource { get; set; }
        public String Time { get; set; }
        public String Message { get; set; }
    }
}
