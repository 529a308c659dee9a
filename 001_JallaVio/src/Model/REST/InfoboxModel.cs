/*
 * A headline, a body text and a flag for whether to show them.
 */
using System;

namespace JallaVio.Model.REST
{
    public class InfoboxModel
    {
        public string Headline { get; set; }
        public string Text { get; set; }
        public Boolean Show { get; set; }
    }
}
