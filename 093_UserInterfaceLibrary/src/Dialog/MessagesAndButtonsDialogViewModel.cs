/*
 * Holds the data for a dialog that shows a list of messages, each with an optional image, and a
 * row of buttons. Each button has its own label, image, command, style and enabled flag. The view
 * model keeps the caller's collection instances rather than copying them. Each button resolves its
 * style from the application's resources when it is built.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows;

using UserInterfaceLibrary.MVVMComponents;

using UtilitiesWindows;


namespace UserInterfaceLibrary.Dialog
{
    public class MessagesAndButtonsDialogViewModel
         : ViewModel
    {
        public string Header { get; }

        public ICollection<DialogButton> Buttons { get; }

        public ICollection<DialogMessage> Messages { get; }

        public MessagesAndButtonsDialogViewModel(string header, ICollection<DialogButton> buttons, ICollection<DialogMessage> messages)
            : base(false)
        {
            Buttons = buttons;
            Messages = messages;
            Header = header;
        }

        /// <summary>
        /// Command is typed on Window, so the view can pass the dialog window to it as the
        /// parameter.
        /// </summary>
        public class DialogButton
             : ViewModel
        {
            public enum ButtonColours
            {
                Green,
                Red,
                Orange,
                Blue
            }

            /// <summary>
            /// Only Blue, Red and Green have entries. Choosing Orange leaves ButtonStyle null
            /// in the constructor. The resources are looked up once for each
            /// button instance.
            /// </summary>
            private Dictionary<ButtonColours, Style> Styles = new()
            {
                 { ButtonColours.Blue, Application.Current.Resources["ShotcreteBlueButton"] as Style }
                 , { ButtonColours.Red, Application.Current.Resources["ShotcreteRedButton"] as Style }
                 , { ButtonColours.Green, Application.Current.Resources["ShotcreteButton"] as Style },
            };

            public Bitmap? Image { get; }

            public GenericCommand<Window> Command { get; }

            public string Label { get; }

            /// <summary>
            /// This property is settable, so a caller can assign a style after construction, for
            /// example where the constructor left it null.
            /// </summary>
            public Style ButtonStyle { get; set; }

            public bool IsEnabled { get; set; }

            /// <summary>
            /// Field initializers run before this body, so Application.Current must be non-null
            /// whenever a button is created. A missing resource key, or a resource that is not a
            /// Style, yields a null entry through the as cast.
            /// </summary>
            public DialogButton(Bitmap? image, GenericCommand<Window> command, string label, ButtonColours colour, bool isEnabled)
                     :base(false)
            {
                Image = image;
                Command = command;
                Label = label;
                ButtonStyle = this.Styles.TryGetValue(colour, out var style) ? style : null;
                IsEnabled = isEnabled;
            }
        }

        public class DialogMessage
             : ViewModel
        {
            public string Message { get; set; }
            /// <summary>
            /// Unlike DialogButton's Bitmap, this is the System.Drawing.Image base type. Message
            /// can be changed after construction but Image cannot.
            /// </summary>
            public Image? Image { get; }


            public DialogMessage(Image? image, string message)
                     : base(false)
            {
                Image = image;
                Message = message;
            }
        }
    }
}
