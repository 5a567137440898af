/*
 * Creates WPF dialog windows, each on its own background STA thread that runs a dispatcher loop,
 * and remembers the placement of range viewport windows across sessions in a JSON file.
 * LaunchDialogInNewThread runs the model factory and CreateDialog on the new thread and blocks the
 * caller until the window exists. It then returns the view model while that thread keeps pumping
 * messages. The thread's culture is taken from a registry override when one is set, otherwise from
 * the calling thread. RangeFinderViewSettingsController loads saved placement when the window is
 * built, records the bounds on Closing and writes the file on Closed.
 */
namespace GarroDex.Presentation.Server.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Json;
    using System.Text;
    using System.Threading;
    using System.Windows;
    using System.Windows.Threading;
    using Interfaces;
    using Microsoft.Win32;

    [ExcludeFromCodeCoverage]
    internal static class DialogHelper
    {
        /// <summary>
        /// Must run on the thread that will own the window, because WPF objects can only be used
        /// from the thread that created them.
        /// </summary>
        public static IDialog CreateDialog(IDialog viewModel, double windowWidth, double windowHeight, bool canClose)
        {
            var dialog = new MainWindow()
            {
                IsCloseButtonEnable = canClose,
                DataContext = viewModel
            };

            // The back reference lets the view model drive its window, for example through Show.
            viewModel.ParentWindow = dialog;

            // Content sizing is used only when both sizes are NaN, which is the
            // LaunchDialogInNewThread default. If just one is NaN, the manual branch assigns NaN
            // to that dimension.
            if (double.IsNaN(windowWidth) && double.IsNaN(windowHeight))
            {
                dialog.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
            }
            else
            {
                dialog.SizeToContent = System.Windows.SizeToContent.Manual;
                dialog.Width = windowWidth;
                dialog.Height = windowHeight;
            }

            // The controller is created after the explicit size is set, so any saved bounds it
            // applies replace the width and height passed in.
            if (viewModel is IRangeViewPortDialog)
            {
                // ReSharper disable once ObjectCreationAsStatement -- the controller lives through the window's events.
                new RangeFinderViewSettingsController(dialog);
            }

            return viewModel;
        }

        /// <summary>
        /// This method provides to launch the dialog in a fresh new thread which has a message pump
        /// </summary>
        /// <param name="createModelFunc">
        /// a function to create a view model
        /// </param>
        /// <param name="windowWidth">the width of the window</param>
        /// <param name="windowHeight">the height of the window</param>
        /// <param name="canClose">true, if the dialog can be closed by the user; otherwise false. Default=true</param>
        /// <param name="showWindow">true, if the view is shown; otherwise false; Default=true</param>
        /// <returns>the view model of the created dialog</returns>
        public static IDialog LaunchDialogInNewThread(Func<IDialog> createModelFunc, double windowWidth = double.NaN,
            double windowHeight = double.NaN, bool canClose = true, bool showWindow = true)
        {
            // Signalled by the UI thread once the view model and window exist; the caller waits on
            // it before returning.
            var waitForDialogToBeReady = new AutoResetEvent(false);
            // Written inside the thread lambda before Set, so the caller reads it only after the
            // signal.
            IDialog dialogViewModel = null;
            var thread =
                new Thread(() =>
                {
                    var vModel = createModelFunc();
                    dialogViewModel = CreateDialog(vModel, windowWidth, windowHeight, canClose);
                    // Signals before Show, so the caller is released even when the window stays
                    // hidden.
                    waitForDialogToBeReady.Set();
                    if (showWindow)
                    {
                        dialogViewModel.Show();
                    }

                    // Dispatcher.Run blocks until the dispatcher shuts down, so the thread lives
                    // exactly as long as its message loop.
                    Dispatcher.Run(); //this is necessary to enable user interaction on the dialog
                })
                {
                    // A background thread does not keep the process alive when the application
                    // exits.
                    IsBackground = true
                };

            // WPF windows need a single-threaded apartment, and the apartment can only be set
            // before Start.
            thread.SetApartmentState(ApartmentState.STA);

            // use the culture forced in the registry, otherwise mirror the calling thread's culture
            var overrideCulture = GetCultureFromRegistry();
            // Both CurrentCulture and CurrentUICulture get the same value. Without an override,
            // the caller's CurrentCulture is used for both, not its UI culture.
            var uiCulture = overrideCulture ?? Thread.CurrentThread.CurrentCulture;
            thread.CurrentCulture = uiCulture;
            thread.CurrentUICulture = uiCulture;
            
            thread.Start();

            waitForDialogToBeReady.WaitOne();

            return dialogViewModel;
        }

        /// <summary>
        /// Returns null when the executing assembly has no file location, or when the key or the
        /// ForceLCID value is absent. A string value is read as a culture name and any other value
        /// is cast to an int culture ID. An unknown name or ID makes the CultureInfo constructor
        /// throw, and that exception reaches LaunchDialogInNewThread.
        /// </summary>
        private static CultureInfo GetCultureFromRegistry()
        {
            if (string.IsNullOrEmpty(System.Reflection.Assembly.GetExecutingAssembly().Location))
            {
                return null;
            }

            var subKey = @"SOFTWARE\VELNONOR Technologies\GarroDex Manager\1.0";

            // sets to 64-bit view on a 64-bit operating system, 32-bit view on a 32-bit operating system
            var view = (Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);

            // The view follows the operating system's bitness, not the process's, so a 32-bit
            // process on 64-bit Windows still reads the 64-bit view.
            using (var localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
			using (var applicationKey = localMachine.OpenSubKey(subKey))
			{
				// Null-conditional access gives null when the subkey does not exist, which ends up
				// in the same null return.
				var lcidKey = applicationKey?.GetValue("ForceLCID");
                if (lcidKey == null)
                {
                    return null;
                }

                // if it was stored as a string, use it as a culture name
                var lcidString = lcidKey as string;
                if (lcidString != null)
				{
					return new CultureInfo(lcidString, true);
				}

				// otherwise it is a dword holding the culture ID number
				var lcidInt = (int)lcidKey;
				// Only a DWORD value unboxes to int; a QWORD or binary value makes this cast throw
				// InvalidCastException.
				return new CultureInfo(lcidInt, true);
			}
        }

        /// <summary>
        /// Persists window placement in one JSON file under CommonApplicationData. Entries are
        /// keyed by a view ID, so every window with the same ID shares one record.
        /// </summary>
        private class RangeFinderViewSettingsController
        {
            private readonly Window _view;
            private readonly Settings _settings;
            private readonly string _settingsFile;
            private readonly string _settingsDirectory;

            public RangeFinderViewSettingsController(Window view)
            {
                _view = view;
                view.Closed += Closed;
                view.Closing += Closing;
                _settingsDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "VELNONOR", "GarroDexUsb");
                _settingsFile = Path.Combine(_settingsDirectory, "GarroDexManager.json");

                // LoadSettings returns null when the file is missing or unreadable. A fresh empty
                // Settings then replaces it, and its content is overwritten when the window
                // closes.
                _settings = LoadSettings(_settingsFile);

                // We don't have settings file, yet
                if (_settings == null)
                {
                    _settings = new Settings();
                }
                else
                {
                    // Match window settings => view ID
                    var viewId = GenerateViewId();
                    // The match is an exact, case-sensitive comparison; when no entry matches, the
                    // window keeps its passed-in size.
                    var windowSettings = _settings.Windows.FirstOrDefault(x => x.Id.Equals(viewId));

                    // Apply window settings
                    windowSettings?.ApplyToView(_view);
                }
            }

            /// <summary>
            /// Because Id is marked IsRequired, an entry without an id fails the whole read. Like
            /// malformed JSON, that case is treated as no settings.
            /// </summary>
            private static Settings LoadSettings(string settingsFile)
            {
                if (File.Exists(settingsFile))
                {
                    try
                    {
                        using (var stream = File.OpenRead(settingsFile))
                        {
                            return (Settings)new DataContractJsonSerializer(typeof(Settings)).ReadObject(stream);
                        }
                    }
                    catch (Exception)
                    {
                        // ignored Can't load settings
                    }
                }

                return null;
            }

            /// <summary>
            /// Removing both handlers drops the window's references to this controller. The whole
            /// Settings object, holding every window's entry, then replaces the file.
            /// CreateDirectory runs outside the try block, so an exception from it is not
            /// swallowed.
            /// </summary>
            private void Closed(object sender, EventArgs e)
            {
                _view.Closed -= Closed;
                _view.Closing -= Closing;
                Directory.CreateDirectory(_settingsDirectory);

                try
                {
                    using (var stream = new MemoryStream())
                    {
                        new DataContractJsonSerializer(typeof(Settings)).WriteObject(stream, _settings);
                        var data = stream.ToArray();
                        // The serializer emits UTF-8 bytes, which are decoded and written back
                        // out; WriteAllText writes UTF-8 without a byte-order mark.
                        File.WriteAllText(_settingsFile, Encoding.UTF8.GetString(data, 0, data.Length));
                    }
                }
                catch (Exception)
                {
                    // ignored Can't save settings
                }
            }

            /// <summary>
            /// Returns early when another handler has already cancelled the close, so bounds are
            /// recorded only for a window that actually closes.
            /// </summary>
            private void Closing(object sender, CancelEventArgs e)
            {
                if (e.Cancel)
                {
                    return;
                }

                try
                {
                    // An ArgumentException comes from an empty bounds rectangle or a blank ID. In
                    // that case the previously stored entry for this ID is kept.
                    var viewId = GenerateViewId();
                    _settings.Add(viewId, _view);
                }
                catch (ArgumentException)
                {
                    // ignored
                }
            }

            /// <summary>
            /// The ID is the full type name of the DataContext, or of the window when there is
            /// none. So all windows whose view models share a type share one saved placement,
            /// whatever their arm serial number.
            /// </summary>
            private string GenerateViewId()
            {
                return _view.DataContext == null ? _view.GetType().FullName : _view.DataContext.GetType().FullName;
            }

            /// <summary>
            /// Only InnerWindows is serialized, as the "windowSettings" array; the list itself is
            /// not a data member.
            /// </summary>
            [DataContract]
            [ExcludeFromCodeCoverage]
            internal class Settings
            {
                /// <summary>
                /// The JSON serializer does not run constructors, so OnDeserializing must create
                /// this list before the InnerWindows setter fills it.
                /// </summary>
                private List<WindowSettings> _windows;

                public Settings()
                {
                    Initialize();
                }

                public IEnumerable<WindowSettings> Windows
                {
                    get { return _windows.AsEnumerable(); }
                }

                /// <summary>
                /// Contains and Remove use WindowSettings.Equals, which compares only Id. A stored
                /// entry with the same ID is replaced by the new one, appended at the end, so each
                /// ID has at most one entry.
                /// </summary>
                public void Add(string id, Window view)
                {
                    var settings = WindowSettings.CreateFromView(id, view);
                    if (_windows.Contains(settings))
                    {
                        _windows.Remove(settings);
                    }
                    _windows.Add(settings);
                }

                [DataMember(Name = "windowSettings")]
                private WindowSettings[] InnerWindows
                {
                    get { return _windows.ToArray(); }
                    set
                    {
                        _windows.Clear();
                        _windows.AddRange(value);
                    }
                }

                [OnDeserializing]
                private void OnDeserializing(StreamingContext context)
                {
                    Initialize();
                }

                private void Initialize()
                {
                    _windows = new List<WindowSettings>();
                }
            }

            /// <summary>
            /// Holds the placement of one window ID. Equality and hashing look only at Id, so
            /// entries for the same ID compare equal even when their bounds differ.
            /// </summary>
            [DataContract]
            [ExcludeFromCodeCoverage]
            internal class WindowSettings : IEquatable<WindowSettings>
            {
                public WindowSettings(string id)
                {
                    if (string.IsNullOrWhiteSpace(id))
                    {
                        throw new ArgumentNullException("id is null, empty, or consists only of white-space characters.", "id");
                    }
                    Id = id;
                }

                [DataMember(IsRequired = true, Name = "id", Order = 1)]
                public string Id { get; private set; }

                /// <summary>
                /// Not serialized directly; WindowStateString persists it by name.
                /// </summary>
                public WindowState WindowState { get; set; }

                /// <summary>
                /// The 280 and 500 initializers apply only to constructed instances. On
                /// deserialization a missing width or height stays 0.
                /// </summary>
                [DataMember(Name = "width", Order = 5)]
                public double Width { get; private set; } = 280;

                [DataMember(Name = "height", Order = 6)]
                public double Height { get; private set; } = 500;

                [DataMember(Name = "left", Order = 3)]
                public double Left { get; private set; }

                [DataMember(Name = "top", Order = 4)]
                public double Top { get; private set; }
                /// <summary>
                /// Rect.IsEmpty is true only for Rect.Empty; a zero-sized rectangle passes.
                /// </summary>
                public void SetWindowBounds(Rect bounds)
                {
                    if (bounds.IsEmpty)
                    {
                        throw new ArgumentException("Window bounds is empty.", "bounds");
                    }
                    Left = bounds.Left;
                    Top = bounds.Top;
                    Width = bounds.Width;
                    Height = bounds.Height;
                }

                /// <summary>
                /// RestoreBounds holds the normal-state bounds even while the window is maximized
                /// or minimized. When it is empty, the current Left, Top, Width and Height are used
                /// instead.
                /// </summary>
                public static WindowSettings CreateFromView(string id, Window view)
                {
                    var rect = view.RestoreBounds;
                    if (rect.IsEmpty)
                    {
                        rect = new Rect(view.Left, view.Top, view.Width, view.Height);
                    }
                    if (rect.IsEmpty)
                    {
                        throw new ArgumentException("Window bounds rectangle is empty.", "view");
                    }

                    var retVal = new WindowSettings(id)
                    {
                        WindowState = view.WindowState,
                    };

                    retVal.SetWindowBounds(rect);

                    return retVal;
                }

                /// <summary>
                /// Two entries are equal when their Id strings match exactly (ordinal comparison).
                /// </summary>
                public bool Equals(WindowSettings other)
                {
                    if (other == null)
                    {
                        return false;
                    }

                    if (ReferenceEquals(this, other))
                    {
                        return true;
                    }

                    return string.Equals(Id, other.Id);
                }

                public override bool Equals(object obj)
                {
                    if (obj == null)
                    {
                        return false;
                    }

                    if (ReferenceEquals(this, obj))
                    {
                        return true;
                    }

                    if (obj.GetType() != GetType())
                    {
                        return false;
                    }

                    return Equals((WindowSettings)obj);
                }

                /// <summary>
                /// Hashes only Id, which keeps it consistent with Equals.
                /// </summary>
                public override int GetHashCode()
                {
                    return Id.GetHashCode();
                }

                /// <summary>
                /// Manual startup location and manual sizing are set first, so centering or content
                /// sizing does not replace the stored position and size. The state is applied last.
                /// </summary>
                public void ApplyToView(Window view)
                {
                    view.WindowStartupLocation = WindowStartupLocation.Manual;
                    view.SizeToContent = System.Windows.SizeToContent.Manual;
                    view.Top = Top;
                    view.Left = Left;
                    view.Width = Width;
                    view.Height = Height;
                    view.WindowState = WindowState;
                }

                /// <summary>
                /// Stored by enum name, such as "Maximized". Enum.TryParse also accepts numbers, so
                /// "2" gives Maximized, and unparsable text leaves the default, Normal.
                /// </summary>
                [DataMember(Name = "windowState", Order = 2)]
                private string WindowStateString
                {
                    get
                    {
                        return WindowState.ToString();
                    }
                    set
                    {
                        var windowState = System.Windows.WindowState.Normal;

                        Enum.TryParse(value, out windowState);
                        WindowState = windowState;
                    }
                }
            }
        }
    }
}
