/*
 * One lineup row pairing a home and an away player, each with name, shirt number and position as
 * strings.
 */
using System;

namespace JallaVio.Model
{
    public class StatItems_Lineup
    {
        public String HomePlayerName { get; set; }
        public String HomePlayerShirtnumber { get; set; }
        public String HomePlayerPosition { get; set; }

        public String AwayPlayerName { get; set; }
        public String AwayPlayerShirtnumber { get; set; }
        public String AwayPlayerPosition { get; set; }
    }
}
