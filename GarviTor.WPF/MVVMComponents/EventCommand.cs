using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace GarviTor.WPF.MVVMComponents
{
    /// <summary>
    /// Joins an event of an element to a command of its view model, handing the event arguments on:
    /// <c>mvvm:EventCommand.Event="Closing" mvvm:EventCommand.Command="{Binding WindowClosingCommand}"</c>.
    /// </summary>
    public static class EventCommand
    {
        public static readonly DependencyProperty EventProperty = DependencyProperty.RegisterAttached(
            "Event", typeof(string), typeof(EventCommand), new PropertyMetadata(null, OnEventChanged));

        public static readonly DependencyProperty CommandProperty = DependencyProperty.RegisterAttached(
            "Command", typeof(ICommand), typeof(EventCommand), new PropertyMetadata(null));

        public static string GetEvent(DependencyObject d) => (string)d.GetValue(EventProperty);
        public static void SetEvent(DependencyObject d, string value) => d.SetValue(EventProperty, value);
        public static ICommand GetCommand(DependencyObject d) => (ICommand)d.GetValue(CommandProperty);
        public static void SetCommand(DependencyObject d, ICommand value) => d.SetValue(CommandProperty, value);

        private static readonly MethodInfo s_Handler =
            typeof(EventCommand).GetMethod(nameof(Raise), BindingFlags.NonPublic | BindingFlags.Static);

        private static void OnEventChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is not string eventName)
                return;
            var eventInfo = d.GetType().GetEvent(eventName)
                ?? throw new ArgumentException($"{d.GetType().Name} has no event {eventName}.");
            var handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, d, s_Handler);
            eventInfo.AddEventHandler(d, handler);
        }

        private static void Raise(DependencyObject target, object sender, EventArgs args)
        {
            var command = GetCommand(target);
            if (command != null && command.CanExecute(args))
                command.Execute(args);
        }
    }
}
