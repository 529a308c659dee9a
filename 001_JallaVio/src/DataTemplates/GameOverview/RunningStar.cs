using Microcharts;
using SkiaSharp;

namespace JallaVio.DataTemplates.GameOverview
{
    /// <summary>
    /// The chart laid over a card's charts: a star whose paint the cell sets.
    /// </summary>
    public class RunningStar : Chart
    {
        public SKPaint Star { get; } = new SKPaint { IsAntialias = true, Style = SKPaintStyle.Fill };
    }
}
