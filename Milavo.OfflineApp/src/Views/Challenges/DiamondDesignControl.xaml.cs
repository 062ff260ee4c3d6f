/*
 * Draws a long horizontal shape with pointed ends on the canvas: a filled polygon, plus a second
 * outline-only polygon used as a highlight. OnRender recomputes both point lists from the canvas
 * size, SideLineLength and AngleLength. ReColor then picks the fill and highlight stroke from
 * State and Color. The Color and State setters recolor at once, but WPF sets dependency properties
 * from XAML or bindings without calling these setters, so such changes show on the next render
 * pass.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;

namespace Milavo.OfflineApp.Views.Challenges
{

    public partial class DiamondDesignControl : UserControl
    {
        /// <summary>
        /// Registered with plain PropertyMetadata and no render flags, so changing either length
        /// does not itself trigger OnRender; the shape updates on the next render.
        /// </summary>
        public static readonly DependencyProperty SideLineLengthProperty = DependencyProperty.Register("SideLineLength", typeof(double), typeof(DiamondDesignControl), new PropertyMetadata((double)100));
        public static readonly DependencyProperty AngleLengthProperty = DependencyProperty.Register("AngleLength", typeof(double), typeof(DiamondDesignControl), new PropertyMetadata((double)100));
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Brush), typeof(DiamondDesignControl), new PropertyMetadata(Brushes.Green));
        public static readonly DependencyProperty StateProperty = DependencyProperty.Register("State", typeof(DiamondState), typeof(DiamondDesignControl), new PropertyMetadata(DiamondState.Normal));
        private System.Windows.Shapes.Polygon polygon = new System.Windows.Shapes.Polygon();
        private System.Windows.Shapes.Polygon highlightPolygon = new System.Windows.Shapes.Polygon();
        public DiamondDesignControl()
        {
            this.InitializeComponent();
            {
                this.polygon.Stroke = System.Windows.Media.Brushes.Black;
                this.polygon.StrokeThickness = 1;
                // Color still holds its default green here, because values from markup are applied
                // after the constructor.
                this.polygon.Fill = this.Color;


                this.highlightPolygon.Stroke = System.Windows.Media.Brushes.Transparent;
                // Thicker than polygon's stroke of 1, so it covers polygon's edge when the Correct
                // state makes it visible.
                this.highlightPolygon.StrokeThickness = 4;
                this.highlightPolygon.Fill = System.Windows.Media.Brushes.Transparent;
            }
            // The order of adding sets the z-order, so the stroke of highlightPolygon draws over
            // polygon.
            this.canvas.Children.Add(this.polygon);
            this.canvas.Children.Add(this.highlightPolygon);

        }
        public double SideLineLength
        {
            get { return (double)GetValue(SideLineLengthProperty); }
            set { SetValue(SideLineLengthProperty, value); }
        }
        public double AngleLength
        {
            get { return (double)GetValue(AngleLengthProperty); }
            set { SetValue(AngleLengthProperty, value); }
        }
        public Brush Color
        {
            get
            {
                return (Brush)GetValue(ColorProperty);
            }
            set
            {
                SetValue(ColorProperty, value);
                ReColor();
            }
        }

        /// <summary>
        /// Maps State to fill and highlight colours. Only Normal and Correct use Color; the default
        /// branch leaves the highlightPolygon stroke as it was.
        /// </summary>
        private void ReColor()
        {
            switch (this.State)
            {

                case DiamondState.Normal:
                    this.polygon.Fill = this.Color;
                    this.highlightPolygon.Stroke = Brushes.Transparent;
                    break;
                case DiamondState.Disabled:
                    this.polygon.Fill = Brushes.SandyBrown;
                    this.highlightPolygon.Stroke = Brushes.Transparent;
                    break;

                case DiamondState.Wrong:
                    this.polygon.Fill = Brushes.LightSalmon;
                    this.highlightPolygon.Stroke = Brushes.Transparent;
                    break;

                case DiamondState.Correct:
                    this.polygon.Fill = this.Color;
                    this.highlightPolygon.Stroke = Brushes.LightGreen;
                    break;
                default:
                    this.polygon.Fill = this.Color;
                    break;
            }
        }
        public DiamondState State
        {
            get
            {
                return (DiamondState)GetValue(StateProperty);
            }
            set
            {
                SetValue(StateProperty, value);
                this.ReColor();
            }

        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
        }
        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
            var height = this.canvas.ActualHeight;
            var width = this.canvas.ActualWidth;
            var pointCollection = new System.Windows.Media.PointCollection();
            // Points run from the left tip out along the mid-line, up to the top edge, across,
            // down, out to the right tip and back, then along the bottom. The side lines are
            // traced out and back, so they show as stroke only with no area to fill. With width
            // 200, height 40, SideLineLength 20, AngleLength 10 and stroke 1: (0,20) (20,20)
            // (30,1) (170,1) (180,20) (200,20) (180,20) (170,39) (30,39) (20,20).
            pointCollection.Add(new System.Windows.Point(0, height / 2));
            pointCollection.Add(new System.Windows.Point(SideLineLength, height / 2));
            // The top and bottom edges sit StrokeThickness inside the canvas, so the stroke
            // centred on them is not cut off at the canvas edge.
            pointCollection.Add(new System.Windows.Point(SideLineLength + AngleLength, this.polygon.StrokeThickness));
            // With the default lengths of 100 each, the top edge runs left to right only when the
            // canvas is at least 400 wide. On a narrower canvas the inner corners cross.
            pointCollection.Add(new System.Windows.Point(width - (SideLineLength + AngleLength), this.polygon.StrokeThickness));
            pointCollection.Add(new System.Windows.Point(width - (SideLineLength), height / 2));
            pointCollection.Add(new System.Windows.Point(width, height / 2));
            pointCollection.Add(new System.Windows.Point(width - (SideLineLength), height / 2));
            pointCollection.Add(new System.Windows.Point(width - (SideLineLength + AngleLength), height - this.polygon.StrokeThickness));
            pointCollection.Add(new System.Windows.Point(SideLineLength + AngleLength, height - this.polygon.StrokeThickness));
            pointCollection.Add(new System.Windows.Point(SideLineLength, height / 2));

            var highlightPointCollection = new System.Windows.Media.PointCollection();
            // The highlight follows the same outline without the two side lines, and it also uses
            // polygon's StrokeThickness for its inset.
            highlightPointCollection.Add(new System.Windows.Point(SideLineLength, height / 2));
            highlightPointCollection.Add(new System.Windows.Point(SideLineLength + AngleLength, this.polygon.StrokeThickness));
            highlightPointCollection.Add(new System.Windows.Point(width - (SideLineLength + AngleLength), this.polygon.StrokeThickness));
            highlightPointCollection.Add(new System.Windows.Point(width - (SideLineLength), height / 2));
            highlightPointCollection.Add(new System.Windows.Point(width - (SideLineLength), height / 2));
            highlightPointCollection.Add(new System.Windows.Point(width - (SideLineLength + AngleLength), height - this.polygon.StrokeThickness));
            highlightPointCollection.Add(new System.Windows.Point(SideLineLength + AngleLength, height - this.polygon.StrokeThickness));
            highlightPointCollection.Add(new System.Windows.Point(SideLineLength, height / 2));
            this.polygon.Points = pointCollection;
            this.highlightPolygon.Points = highlightPointCollection;
            // Called after the points are set, so fill and highlight match State even when State
            // changed through a binding rather than the setter.
            this.ReColor();

            base.OnRender(drawingContext);
        }
    }
}
