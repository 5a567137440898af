/*
 * Describes how one status looks in the tray: icon file names, a tooltip stream, an animation type
 * and a duration. Frames are not loaded up front. DarkFrames and LightFrames are functions that,
 * on each call, open every named file from the matching theme folder beside the running assembly
 * and return a new list of icons.
 */
namespace InTouch.App.Flow.Tray.Nanos
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Reflection;

    internal class StateIconMap
    {
        public Func<ICollection<Icon>> DarkFrames { get; }

        public Func<ICollection<Icon>> LightFrames { get; }

        public IObservable<string> Tooltip { get; }

        public TrayIconAnimation Type { get; set; }

        public TimeSpan Duration { get; }

        public StateIconMap(
            IEnumerable<string> frames, IObservable<string> tooltip, TrayIconAnimation type, TimeSpan duration)
        {
            // The file names are enumerated again on every call, so repeated calls read the files
            // again and return distinct Icon objects.
            DarkFrames = () => frames
                .Select(GetDarkFor)
                .ToList();

            LightFrames = () => frames
                .Select(GetLightFor)
                .ToList();

            Tooltip = tooltip;
            Type = type;
            Duration = duration;
        }

        private static Icon GetDarkFor(string icoFile)
        {
            return GetIconFor(icoFile, "Dark");
        }

        private static Icon GetLightFor(string icoFile)
        {
            return GetIconFor(icoFile, "Light");
        }

        private static Icon GetIconFor(string icoFile, string theme)
        {
            // FileMode.Open throws if the file is missing, so each frame name needs a copy in both
            // the Dark and the Light folder.
            using (var fileStream =
                new FileStream(Path.Combine(GetIconsFolderPath(theme), icoFile), FileMode.Open, FileAccess.Read))
            {
                return new Icon(fileStream);
            }
        }

        private static string GetIconsFolderPath(string theme)
        {
            // CodeBase is a file URI, and unescaping its path turns sequences such as %20 back
            // into spaces. The result is the folder <assembly
            // folder>/Resources/Icons/Tray/<theme>.
            var uriBuilder = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
            var dirPath = Path.GetDirectoryName(Uri.UnescapeDataString(uriBuilder.Path));
            return Path.Combine(dirPath ?? throw new Exception("how can there be no running assembly"), "Resources",
                "Icons",
                "Tray",
                theme);
        }
    }
}
