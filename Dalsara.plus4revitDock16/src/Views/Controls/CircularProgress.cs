/*
 * A Shape that draws an arc starting at the top and running clockwise, in proportion to Value as a
 * percentage. Value is coerced into 0–99.999, and changing it re-renders the shape; default
 * stroke, fill and thickness are set once in the static constructor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Dalsara.plus4revitDock16.Views.Controls
{
    public class CircularProgress : System.Windows.Shapes.Shape
    {
        private static FrameworkPropertyMetadata valueMetadata;
        public static readonly DependencyProperty ValueProperty;

        static CircularProgress()
        {
            // AffectsRender makes a Value change redraw the arc, and CoerceValue clamps every
            // value that is set.
            valueMetadata = new FrameworkPropertyMetadata(default(double),
                FrameworkPropertyMetadataOptions.AffectsRender,
                null, CoerceValue);

           ValueProperty =
                  System.Windows.DependencyProperty.Register("Value", typeof(double),
                  typeof(CircularProgress), valueMetadata);

            // A frozen brush cannot be changed, so one instance can serve as the shared default
            // Stroke. The default Fill is transparent and the default StrokeThickness is 10.
            var spinneryGreen = new SolidColorBrush(Color.FromArgb(255, 6, 176, 37));

            spinneryGreen.Freeze();
            System.Windows.Shapes.Shape.StrokeProperty.OverrideMetadata(typeof(CircularProgress),
                new FrameworkPropertyMetadata(spinneryGreen ));
            System.Windows.Shapes.Shape.FillProperty.OverrideMetadata(typeof(CircularProgress),
                new FrameworkPropertyMetadata(System.Windows.Media.Brushes.Transparent));
            System.Windows.Shapes.Shape.StrokeThicknessProperty.OverrideMetadata(typeof(CircularProgress),
                new FrameworkPropertyMetadata(10.0));
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }


        /// <summary>
        /// Clamps the value, e.g. 150 becomes 99.999 and -5 becomes 0. The cap stays below 100
        /// because at 100 the start and end points coincide and the arc would draw nothing.
        /// </summary>
        private static object CoerceValue(DependencyObject depObj, object baseVal)
        {
            var NewValue = (double)baseVal;
            NewValue = Math.Min(NewValue, 99.999);
            NewValue = Math.Max(NewValue, 0.0);
            return NewValue;
        }
        
        protected override Geometry DefiningGeometry
        {
            get
            {
                var angle1 = 90.0;
                // The end angle in degrees, counter-clockwise from the positive x-axis. For
                // example, Value 25 gives 0° (the right edge) and Value 75 gives -180° (the left
                // edge).
                var angle2 = (90.0 - ((Value / 100.0) * 360));
                // Stroke thickness is taken off the render size so the stroke stays inside the
                // bounds; the result is never negative.
                var width = Math.Max(0, RenderSize.Width - StrokeThickness);
                var height = Math.Max(0, RenderSize.Height - StrokeThickness);

                var pt1X = (width / 2) * Math.Cos(angle1 * Math.PI / 180) ;
                var pt1Y = (height / 2) * Math.Sin((angle1) * Math.PI / 180);
                var pt2X = (width / 2) * Math.Cos(angle2 * Math.PI / 180) ;
                var pt2Y = (height / 2) * Math.Sin((angle2) * Math.PI / 180);
                StreamGeometry _geometry = new StreamGeometry();
                using (StreamGeometryContext context = _geometry.Open())
                {
                    // Y is subtracted because screen Y grows downward, so angle 90 is the top
                    // centre.
                    context.BeginFigure(new Point(RenderSize.Width / 2 + pt1X, RenderSize.Height / 2 - pt1Y), true, false);
                    context.ArcTo(new Point(RenderSize.Width / 2 + pt2X, RenderSize.Height / 2 - pt2Y),
                        new Size(width / 2, height / 2), 0,
                        (angle1 - angle2) > 180, SweepDirection.Clockwise,
                        true, false);
                }
                return _geometry;
                }
        }



    }
}
