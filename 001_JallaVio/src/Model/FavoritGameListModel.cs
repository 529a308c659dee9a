/*
 * Groups GameItems under a Header; Games returns the list itself, not a copy.
 */
using System;
using System.Collections.Generic;
using JallaVio.Model.REST;

namespace JallaVio.Model
{
    public class FavoritGameListModel : List<GameItem>
    {
        public String Header { get; set; }
        public List<GameItem> Games { get { return this; } }
    }
}
