/*
 * Builds the Windows taskbar jump list from two fixed tasks, Settings and Quit, followed by
 * entries kept in user settings. UpdateRecentItemsWith first records a launched app in the stored
 * list and then calls RefreshJumpList. RefreshJumpList rebuilds the whole list, hands it to the
 * shell for the current application and logs the titles. Every entry becomes a JumpTask that
 * relaunches this executable with "--" plus the entry's argument. The settings object is the only
 * shared state, and it is read again on each rebuild.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Shell;

using Velnonor.Logging;

using InTouch.App.Properties;

using static InTouch.Logging.LogFormatters;


namespace InTouch.App.Services.Shell.JumpLists
{
    internal class JumpListController : IJumpListController, IShellService
    {
        private readonly Settings.IUserSettings _settings;
        private readonly ILogger _logger;

        public JumpListController(Settings.IUserSettings settings, ILogger logger)
        {
            _settings = settings;
            _logger = logger;
        }

        /// <summary>
        /// Each launch puts the app's entry first and replaces any earlier entry for the same app,
        /// so each app appears once in the stored list.
        /// </summary>
        public void UpdateRecentItemsWith(InTouch.DTO.App app)
        {
            // The store is updated before the refresh, so the rebuilt list already contains the
            // new entry.
            UpdateUserJumpItems(app, Resources.JumpListCategory_Recent);
            RefreshJumpList();
        }

        /// <summary>
        /// A new JumpList is built on every access, with the shell's own frequent and recent
        /// categories turned on as well.
        /// </summary>
        private JumpList InTouchJumpList => new JumpList(JumpItems, showFrequent: true, showRecent: true);

        /// <summary>
        /// The fixed tasks always come first, followed by the stored entries in stored order, so
        /// the latest launch is listed right after Quit.
        /// </summary>
        private IEnumerable<JumpItem> JumpItems => DefaultJumpItems
            .Concat(UserJumpItems.Map(item => CustomJumpTask(item.Title, item.Description, item.ExeArgument, item.Category, item.Icon)));

        private IEnumerable<CustomJumpItem> UserJumpItems
        {
            get => _settings.JumpItems;
            set => _settings.JumpItems = value;
        }

        private IEnumerable<JumpItem> DefaultJumpItems => [
                            CustomJumpTask(
                                Resources.Settings_Title,
                                Resources.Settings_Description,
                                "settings",
                                Resources.JumpListCategory_Tasks,
                                "settings-64x64.ico"),
                            CustomJumpTask(
                                Resources.Application_Quit,
                                Resources.Application_Quit_Description,
                                "quit",
                                Resources.JumpListCategory_Tasks,
                                "close-64x64.ico"),
                        ];

        /// <summary>
        /// The argument gets a "--" prefix: "settings" becomes "--settings", and an app named Mail,
        /// stored as "run_Mail", becomes "--run_Mail". ApplicationPath swaps the assembly file's
        /// extension for .exe, so "...\InTouch.dll" becomes "...\InTouch.exe".
        /// </summary>
        private static JumpTask CustomJumpTask(string title, string description, string exeArgument, string category, string icon)
        {
            icon = IconFromResource(icon);
            return new JumpTask
            {
                Title = title,
                Description = description,
                Arguments = "--" + exeArgument,
                CustomCategory = category,
                IconResourcePath = icon,
                ApplicationPath = Path.ChangeExtension(typeof(App).Assembly.Location, ".exe")
            };
        }

        /// <summary>
        /// A bare file name resolves under Resources\Icons\JumpList next to the assembly. A rooted
        /// path, such as an app's ExecutablePath stored as its icon, replaces the earlier parts in
        /// Path.Combine and so comes back unchanged.
        /// </summary>
        private static string IconFromResource(string icon) => Path.Combine(MyLocation.Directory!.FullName, $"Resources\\Icons\\JumpList", icon);

        private static FileInfo MyLocation => new FileInfo(typeof(JumpListController).Assembly.Location);

        /// <summary>
        /// A null app or a blank category leaves the store untouched. Entries match on both
        /// argument and category, and the argument is built from the name alone, so two apps with
        /// the same Name share one entry. For example, a stored [run_B, run_A] becomes [run_A,
        /// run_B] when A is launched.
        /// </summary>
        private void UpdateUserJumpItems(InTouch.DTO.App app, string category)
        {
            if (app == null || string.IsNullOrWhiteSpace(category)) return;

            var item = new CustomJumpItem
            {
                Title = app.Name,
                Category = category,
                Icon = app.ExecutablePath,
                ExeArgument = "run_" + app.Name
            };
            var items = UserJumpItems
                .Where(existing => !(existing.ExeArgument == item.ExeArgument && existing.Category == item.Category))
                .ToList();
            items.Insert(0, item);
            // The whole list is written back through the settings setter, not changed in place.
            UserJumpItems = items;
        }

        public void RefreshJumpList()
        {
            var jumpList = InTouchJumpList;

            // Application.Current must exist here, and the new list replaces whatever jump list
            // the application had before.
            JumpList.SetJumpList(Application.Current, jumpList);

            // The cast to JumpTask holds because CustomJumpTask builds every item in the list.
            _logger.LogService($"Jump list updated with '{jumpList.JumpItems.Count}' items ({string.Join(", ", jumpList.JumpItems.Cast<JumpTask>().Select(jumpTask => jumpTask.Title))})", nameof(JumpListController));
        }
    }
}
