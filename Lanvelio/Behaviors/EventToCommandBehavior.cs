/*
 * Turns a control event into an ICommand call. OnAttachedTo finds the event by EventName through
 * reflection, builds a delegate to OnEvent of that event's own handler type, and subscribes it. It
 * also copies the control's BindingContext and keeps following it, so bindings on Command and
 * CommandParameter resolve against the page's view model. OnDetachingFrom removes both
 * subscriptions using the stored eventInfo and handler. On each event, OnEvent picks the parameter
 * and runs the command only if CanExecute allows it.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Lanvelio.Behaviors
{
    /// <summary>
    /// Runs a command when the control raises an event. The command gets the event's args, through
    /// EventArgsConverter when one is set; an event with no args (EventArgs.Empty) passes
    /// CommandParameter instead.
    /// </summary>
    public class EventToCommandBehavior : Behavior<View>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));

        public static readonly BindableProperty EventArgsConverterProperty =
            BindableProperty.Create(nameof(EventArgsConverter), typeof(IValueConverter), typeof(EventToCommandBehavior));

        private View associatedObject;
        private EventInfo eventInfo;
        private Delegate handler;

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public IValueConverter EventArgsConverter
        {
            get => (IValueConverter)GetValue(EventArgsConverterProperty);
            set => SetValue(EventArgsConverterProperty, value);
        }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);

            // A behavior does not inherit its control's BindingContext, so it follows it here.
            associatedObject = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnBindingContextChanged;

            // EventName must already be set when the behavior is attached, as it is when set in
            // XAML. A name the control's runtime type does not expose throws here, after the
            // BindingContextChanged subscription above has been made.
            eventInfo = bindable.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"EventToCommandBehavior: l'evento {EventName} non esiste.");
            // OnEvent takes (object, EventArgs), so the delegate can be bound to handler types
            // whose args derive from EventArgs, such as EventHandler<ItemTappedEventArgs>.
            // GetDeclaredMethod also finds non-public methods, which is how the private OnEvent is
            // reached.
            handler = GetType().GetTypeInfo().GetDeclaredMethod(nameof(OnEvent)).CreateDelegate(eventInfo.EventHandlerType, this);
            eventInfo.AddEventHandler(bindable, handler);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            // Removal needs the very delegate instance that was added, which is why it is kept in
            // a field.
            eventInfo.RemoveEventHandler(bindable, handler);
            bindable.BindingContextChanged -= OnBindingContextChanged;
            associatedObject = null;

            base.OnDetachingFrom(bindable);
        }

        private void OnBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = associatedObject.BindingContext;
        }

        private void OnEvent(object sender, EventArgs eventArgs)
        {
            if (Command == null)
                return;

            // Example: with ItemTappedEventArgsConverter set, an ItemTapped event passes the
            // tapped item. An event raised with EventArgs.Empty skips the converter and passes
            // CommandParameter.
            object parameter = eventArgs == EventArgs.Empty ? CommandParameter
                : EventArgsConverter != null ? EventArgsConverter.Convert(eventArgs, typeof(object), null, CultureInfo.CurrentUICulture)
                : eventArgs;

            if (Command.CanExecute(parameter))
                Command.Execute(parameter);
        }
    }
}
