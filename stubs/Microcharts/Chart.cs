// Stand-in for Microcharts: charts keep their entries and settings; nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SkiaSharp;

namespace Microcharts
{
    public class Entry
    {
        public Entry(float value) { Value = value; }
        public float Value { get; }
        public string ValueLabel { get; set; }
        public SKColor Color { get; set; } = SKColors.Black;
    }

    public abstract class Chart
    {
        public IEnumerable<Entry> Entries { get; set; } = Enumerable.Empty<Entry>();
        public float Margin { get; set; } = 20;
        public float LabelTextSize { get; set; } = 16;
        public SKColor BackgroundColor { get; set; } = SKColors.White;
        public float AnimationProgress { get; set; }

        /// <summary>Entrance animation ends fully shown, the exit animation fully hidden.</summary>
        public Task AnimateAsync(bool entrance, CancellationToken token = default)
        {
            // Jumps to the end value at once and ignores the token, while Microcharts steps the
            // progress over its animation duration.
            AnimationProgress = entrance ? 1 : 0;
            return Task.CompletedTask;
        }
    }

    public class DonutChart : Chart
    {
        public float HoleRadius { get; set; } = 0.5f;
    }
}
