/*
 * Maps an installation status bound from XAML to a brush for the tile's info display. The incoming
 * value is parsed from its text into InstallationStatus, and each known status picks a named color
 * from the application resources and wraps it in a new SolidColorBrush. Converting back is not
 * supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using InTouch.DTO;

namespace InTouch.App.Views.Tile
{
    class TileInfoDisplayStatusToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Going through ToString and Enum.Parse accepts the enum value itself, its name or a
            // numeric string. A null value throws here, and an unknown name makes Enum.Parse throw
            // ArgumentException.
            var installationStatus = (InstallationStatus)Enum.Parse(typeof(InstallationStatus), value.ToString());

            switch (installationStatus)
            {
                case InstallationStatus.Available:
                    return FindResource("VeryLightBlueColor");
                case InstallationStatus.Installed:
                    return FindResource("LighterGreenColor");
                case InstallationStatus.NotApplicable:
                    return FindResource("LightBlueColor");
                case InstallationStatus.None:
                    return FindResource("RedColor");
                case InstallationStatus.UpgradeRequired:
                    return FindResource("LightBlueColor");
                case InstallationStatus.NotInstalled:
                    return FindResource("DarkRedColor");
                case InstallationStatus.Upgradable:
                    return FindResource("LighterGreenColor");
                case InstallationStatus.Repairable:
                    return FindResource("LighterGreenColor");
                // Reached only by a numeric value that no case matches, which gets plain black.
                default:
                    return new SolidColorBrush(Colors.Black);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Unboxing to Color throws if the key is missing or holds another type. Each call creates
        /// a fresh brush.
        /// </summary>
        private static object FindResource(string color)
        {
            // Get the color from the Resources
            return new SolidColorBrush((Color)System.Windows.Application.Current.Resources[color]);
        }
    }
}
