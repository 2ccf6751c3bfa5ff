/*
 * Draws a spinner of nine ellipses placed on a circle and turns it while the control is visible.
 * When the control loads, each ellipse from C0 to C8 is placed on the canvas according to its
 * index. A timer on the control's dispatcher then adds 36 degrees to SpinnerRotate every 75 ms.
 * The timer starts when visibility becomes true and stops when it becomes false or the control
 * unloads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace ValreTra.FarmManager.Controls
{
    public partial class AnimatedWaitControl : UserControl
    {
        private readonly DispatcherTimer animationTimer;

        public AnimatedWaitControl()
        {
            InitializeComponent();
            animationTimer = new DispatcherTimer(DispatcherPriority.ContextIdle, this.Dispatcher);
            animationTimer.Interval = new TimeSpan(0, 0, 0, 0, 75);
            
        }

        private void Start()
        {
            // The tick handler is attached on each start and detached on each stop.
            animationTimer.Tick += HandleAnimationTick;
            animationTimer.Start();
        }

        private void Stop()
        {
            animationTimer.Stop();
            // Stopping also resets any overriding mouse cursor to the arrow.
            Mouse.OverrideCursor = Cursors.Arrow;
            animationTimer.Tick -= HandleAnimationTick;
             
        }

        private void HandleAnimationTick(object sender, EventArgs e)
        {
            // Example: 324 + 36 gives 360, which wraps to 0, so ten ticks make one full turn.
            SpinnerRotate.Angle = (SpinnerRotate.Angle + 36) % 360;
        }
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            // The third argument is each ellipse's index, so consecutive ellipses sit one step
            // further round the circle.
            SetPosition(C0, Math.PI, 0, 0.6283185307179586);
            SetPosition(C1, Math.PI, 1, 0.6283185307179586);
            SetPosition(C2, Math.PI, 2, 0.6283185307179586);
            SetPosition(C3, Math.PI, 3, 0.6283185307179586);
            SetPosition(C4, Math.PI, 4, 0.6283185307179586);
            SetPosition(C5, Math.PI, 5, 0.6283185307179586);
            SetPosition(C6, Math.PI, 6, 0.6283185307179586);
            SetPosition(C7, Math.PI,7, 0.6283185307179586);
            SetPosition(C8, Math.PI, 8, 0.6283185307179586);
        }

        private void SetPosition(Ellipse ellipse, double offset, double posOffSet, double step)
        {
            // Left is 50 + 50·sin(angle) and Top is 50 + 50·cos(angle), where angle is offset +
            // index·step. For C0 with offset π this gives Left 50 and Top 0.
            ellipse.SetValue(Canvas.LeftProperty, 50.0 + Math.Sin(offset + (posOffSet * step)) * 50);
            ellipse.SetValue(Canvas.TopProperty, 50 + Math.Cos(offset + (posOffSet * step)) * 50);
        }

        private void HandleUnloaded(object sender, RoutedEventArgs e)
        {
            Stop();
        }

        private void HandleVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var isVisible = (bool) e.NewValue;
            if (isVisible)
            {
                Start();
            }
            else
            {
                Stop();
            }

        }
    }
}
