/*
 * Code-behind for the main window. It limits the window to the work area and rotates content on
 * portrait screens, and reapplies both whenever display settings change. F12 toggles a fullscreen
 * flag and Escape clears it; either way the size limits are recomputed and the window state is
 * cycled to apply them. On close it disposes the update service and unhooks from SystemEvents.
 */
using ValreTra.FarmManager.Core;
using ValreTra.FarmManager.Infrastructure;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Input;

namespace ValreTra.FarmManager
{
    public partial class ShellView
    {
        private bool fullscreen;

        public ShellView()
        {
            InitializeComponent();
            SetScreenSizeAndOrientation();
            // SystemEvents is static and keeps a reference to this handler until OnClosed removes
            // it.
            SystemEvents.DisplaySettingsChanged += SystemEventsDisplaySettingsChanged;
        }

        private void SetScreenSizeAndOrientation()
        {
            // In fullscreen the limits are lifted so a maximized window can cover the taskbar.
            // Otherwise the window is held to the work area, which excludes the taskbar.
            MaxWidth = Fullscreen ? double.PositiveInfinity : SystemParameters.WorkArea.Width;
            MaxHeight = Fullscreen ? double.PositiveInfinity : SystemParameters.WorkArea.Height;
            // Rotates 90 degrees when the primary screen is taller than it is wide, for example
            // 1080 by 1920. A square or landscape screen stays at 0.
            OrientationTransform.Angle = SystemParameters.PrimaryScreenHeight > SystemParameters.PrimaryScreenWidth ? 90 : 0;
        }

        private void SystemEventsDisplaySettingsChanged(object sender, EventArgs e)
        {
            SetScreenSizeAndOrientation();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            //shutdown update service
            var updateService = ServiceLocator.Current.GetInstance<UpdateService>();
            updateService.Dispose();

            SystemEvents.DisplaySettingsChanged -= SystemEventsDisplaySettingsChanged;
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.F12:
                    // Ignores events already handled elsewhere and marks this one handled.
                    if (!e.Handled)
                    {
                        e.Handled = true;
                        Fullscreen = !Fullscreen;
                        ToggleFullscreen();
                    }
                    break;

                case Key.Escape:
                    if (Fullscreen && !e.Handled)
                    {
                        Fullscreen = false;
                        ToggleFullscreen();
                    }
                    break;
            }
        }


        public bool Fullscreen
        {
            get { return fullscreen; }
            set
            {
                if (fullscreen != value)
                {
                    fullscreen = value;
                }
            }
        }

        void ToggleFullscreen()
        {
            SetScreenSizeAndOrientation();

            // Passing through Normal forces WPF to maximize again under the new MaxWidth and
            // MaxHeight. Setting Maximized on an already maximized window would change nothing.
            WindowState = WindowState.Normal;
            WindowState = WindowState.Maximized;
        }
    }
}
