// Stand-in for Telerik UI for WPF (not served by any package registry here): theming, collection helpers, a
// delegate command, the QR code and exporting an element to an image. Only the members the app uses.
using System;
using System.Collections;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Holds the application's theme and the theme name set on an element; this stand-in applies no theme.
    /// </summary>
    public static class StyleManager
    {
        public static Theme ApplicationTheme { get; set; }

        public static readonly DependencyProperty ThemeProperty =
            DependencyProperty.RegisterAttached("Theme", typeof(string), typeof(StyleManager));

        public static string GetTheme(DependencyObject element) => (string)element.GetValue(ThemeProperty);
        public static void SetTheme(DependencyObject element, string value) => element.SetValue(ThemeProperty, value);
    }

    public abstract class Theme
    {
    }

    public class Windows8TouchTheme : Theme
    {
    }

    /// <summary>
    /// The Visual Studio 2013 palette; loading a preset only records it, as this stand-in applies no theme.
    /// </summary>
    public static class VisualStudio2013Palette
    {
        public enum ColorVariation
        {
            Light,
            Dark,
        }

        public static ColorVariation Preset { get; private set; }

        public static void LoadPreset(ColorVariation variation)
        {
            Preset = variation;
        }
    }

    public static class CollectionExtensions
    {
        public static void AddRange(this IList list, IEnumerable items)
        {
            foreach (var item in items)
            {
                list.Add(item);
            }
        }

        public static void RemoveAll(this IList list)
        {
            list.Clear();
        }
    }

    /// <summary>
    /// A command that runs the given action with its parameter; it can always execute.
    /// </summary>
    public class DelegateCommand : System.Windows.Input.ICommand
    {
        private readonly Action<object> execute;

        public DelegateCommand(Action<object> execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => execute(parameter);
    }

    /// <summary>
    /// Draws the QR code of its Text in black squares, as large as its size allows.
    /// </summary>
    public class RadBarcodeQR : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(RadBarcodeQR), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            if (string.IsNullOrEmpty(Text))
            {
                return;
            }

            using (var generator = new QRCoder.QRCodeGenerator())
            using (var code = generator.CreateQrCode(Text, QRCoder.QRCodeGenerator.ECCLevel.M))
            {
                var modules = code.ModuleMatrix;
                var size = Math.Min(ActualWidth, ActualHeight) / modules.Count;
                for (var y = 0; y < modules.Count; y++)
                {
                    for (var x = 0; x < modules[y].Count; x++)
                    {
                        if (modules[y][x])
                        {
                            drawingContext.DrawRectangle(Brushes.Black, null, new Rect(x * size, y * size, size, size));
                        }
                    }
                }
            }
        }
    }
}

namespace Telerik.Windows.Media.Imaging
{
    public static class ExportExtensions
    {
        /// <summary>
        /// Renders the element at its current size into the stream with the encoder, then rewinds the stream so
        /// the image can be read back from it.
        /// </summary>
        public static void ExportToImage(this FrameworkElement element, Stream stream, BitmapEncoder encoder)
        {
            var width = Math.Max(1, (int)Math.Ceiling(element.ActualWidth));
            var height = Math.Max(1, (int)Math.Ceiling(element.ActualHeight));
            var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(element);
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            encoder.Save(stream);
            if (stream.CanSeek)
            {
                stream.Position = 0;
            }
        }
    }
}
