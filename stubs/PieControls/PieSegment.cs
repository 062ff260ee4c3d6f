// Stand-in for the outside PieControls library, which no package registry serves: one segment of
// a pie chart, with the two members the app sets (TimerControl). Compiled into the app.
using System.Windows.Media;

namespace PieControls
{
    public class PieSegment
    {
        public Color Color { get; set; }

        public double Value { get; set; }
    }
}
