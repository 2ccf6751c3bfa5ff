/*
 * Code-behind hands a flush button's bound FlushInfo to the CycleViewModel, while PickerFlushArea
 * keeps an area and its window count in step for binding, recomputing one when the other or the
 * area per window changes and raising PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace ValreTra.FarmManager.Houses.Views
{
    /// <summary>
    /// Interaction logic for CycleView.xaml
    /// </summary>
    public partial class CycleView
    {
        public CycleView()
        {
            InitializeComponent();
        }

        // A flush's buttons pass the flush to the view model.
        private void UpdateArea(object sender, RoutedEventArgs e) => (DataContext as CycleViewModel)?.UpdateArea((CycleViewModel.FlushInfo)((FrameworkElement)sender).DataContext);

        /// <summary>
        /// Does nothing if the view's DataContext is not a CycleViewModel; the cast throws if the
        /// button's DataContext is not a FlushInfo.
        /// </summary>
        private void PrintFlush(object sender, RoutedEventArgs e) => (DataContext as CycleViewModel)?.PrintFlush((CycleViewModel.FlushInfo)((FrameworkElement)sender).DataContext);
    }

    public class PickerFlushArea : INotifyPropertyChanged
    {
        private decimal areaPerWindow;
        private decimal area;
        private decimal windows;

        public PickerFlushArea(
            Guid guid,
            string name,
            decimal area,
            decimal areaPerWindow
        )
        {
            Guid = guid;
            Name = name;
            // Area is set while AreaPerWindow is still 0, giving 0 windows, so the AreaPerWindow
            // setter then computes the real count.
            Area = area;
            AreaPerWindow = areaPerWindow;
        }

        public Guid Guid { get; private set; }
        public string Name { get; private set; }

        public decimal AreaPerWindow
        {
            get
            {
                return areaPerWindow;
            }
            set
            {
                areaPerWindow = value;
                // Area 10 at 3 per window gives 3.3 windows; a zero or negative per-window area
                // gives 0.
                windows = AreaPerWindow > 0 ? decimal.Round((area / AreaPerWindow), 1) : 0;
                Notify("Windows");
            }
        }

        public decimal Area
        {
            get
            {
                return area;
            }
            set
            {
                if (area != value)
                {
                    area = value;
                    Notify("Area");
                    windows = AreaPerWindow > 0 ? decimal.Round((area / AreaPerWindow), 1) : 0;
                    Notify("Windows");
                }
            }
        }

        public decimal Windows
        {
            get
            {
                return windows;
            }
            set
            {
                windows = value;
                Notify("Windows");
                // With per-window area 0 the count becomes the area; the Area setter recomputes
                // windows only if the area changed, so at 3 per window with area 10, entering 3.33
                // gives 10.0, unchanged, and windows stays 3.33.
                Area = AreaPerWindow == 0 ? windows : decimal.Round(windows * AreaPerWindow, 1);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void Notify(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }
    }
}
