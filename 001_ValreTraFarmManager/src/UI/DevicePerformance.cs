/*
 * Decides once per application whether the machine counts as low-performance and caches the answer
 * in Application.Current.Properties; the animation length and frame rate are derived from that
 * answer.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Win32;

namespace ValreTra.FarmManager.UI
{
    public static class DevicePerformance
    {
        public static bool LowPerformanceDevice
        {
            get
            {
                if (Application.Current.Properties.Contains("LowPerformanceDevice"))
                {
                    return (bool)Application.Current.Properties["LowPerformanceDevice"];
                }

                // Software-only rendering marks the device as low-performance by itself; the
                // registry checks below can only add to this result and never clear it.
                var lowPerformanceDevice = System.Windows.Media.RenderOptions.ProcessRenderMode == RenderMode.SoftwareOnly;

                try
                {
                    var registryKey = Registry.LocalMachine;
                    var processor = registryKey.OpenSubKey("HARDWARE\\DESCRIPTION\\System\\CentralProcessor\\0", false);

                    if (processor != null)
                    {
                        var mhz = processor.GetValue("~MHz").ToString();
                        var name = (string)processor.GetValue("ProcessorNameString");

                        processor.Close();
                        registryKey.Close();

                        // A speed that cannot be parsed is taken as 1000 MHz, which is under the
                        // 1500 threshold and so counts as low.
                        if (!int.TryParse(mhz, out int speed))
                        {
                            speed = 1000;
                        }

                        // For example, a four-core 2400 MHz processor without "Atom" in its name
                        // is not low, while any dual-core processor or one at 1400 MHz is.
                        lowPerformanceDevice = lowPerformanceDevice || name.Contains("Atom") || Environment.ProcessorCount <= 2 || speed < 1500;
                    }
                    
                }
                catch
                {
                    Console.WriteLine("Unable to determine performance");
                }

                Application.Current.Properties.Add("LowPerformanceDevice", lowPerformanceDevice);

                return lowPerformanceDevice;
            }
        }

        public static int AnimationTime => LowPerformanceDevice ? 0 : 500;

        public static int FrameRate => LowPerformanceDevice ? 10 : 60;
    }
}
