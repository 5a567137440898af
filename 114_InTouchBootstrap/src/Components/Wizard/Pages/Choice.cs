/*
 * Holds one wizard option: a title, a description, an icon resolved to a WPF pack URI inside this
 * assembly's Resources folder, and a command that runs the given action.
 */
using System;
using System.Reflection;
using InTouch.Bootstrap.Services.Translations;
using InTouch.Bootstrap.WPF;

namespace InTouch.Bootstrap.Components.Wizard.Pages
{
    internal class Choice
    {
        public Choice(Translation name, Translation description, string icon, Action select, bool enabled, Translation? tooltip)
        {
            Title = name;
            Description = description;
            Image = Convert(icon);
            // CanExecute returns the enabled flag captured here, so the option's availability is
            // fixed for its whole life.
            Command = new RelayCommand<object?>(_ => select.Invoke(), _ => enabled);
            DisableTooltip = tooltip;
        }

        private static string AssemblyName => Assembly.GetExecutingAssembly().GetName().Name!;
        private static string FolderName => $"pack://application:,,,/{AssemblyName};component/Resources";
        private static Uri Convert(string iconName) => new($"{FolderName}/{iconName}", UriKind.Absolute);

        public Translation Title { get; }
        public Translation Description { get; }

        public Uri Image { get; }

        public RelayCommand<object?> Command { get; }

        public Translation? DisableTooltip { get; }
    }
}
