/*
 * Binds a view's event to an ICommand through reflection. On attach it finds the event named by
 * EventName on the view's runtime type, builds a delegate of that event's handler type pointing at
 * OnEvent, and subscribes it. On detach it removes that same delegate. OnEvent passes the event
 * args as the command's parameter.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Velneria.Lib.XF
{
    /// <summary>
    /// Runs Command when its view raises the event named by EventName.
    /// </summary>
    public class EventToCommandBehavior : BehaviorBase<VisualElement>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        private EventInfo _eventInfo;
        private Delegate _eventHandler;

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

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            // EventName must be set before the behavior is attached, because it is read only here;
            // changing it later has no effect.
            _eventInfo = bindable.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"{bindable.GetType().Name} has no event named {EventName}");
            // OnEvent takes (object, EventArgs), so parameter contravariance lets it bind to
            // handler types such as EventHandler<TextChangedEventArgs>.
            _eventHandler = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent)).CreateDelegate(_eventInfo.EventHandlerType, this);
            _eventInfo.AddEventHandler(bindable, _eventHandler);
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            // This removes the exact delegate added on attach, which is why both the event and the
            // handler are kept in fields.
            _eventInfo.RemoveEventHandler(bindable, _eventHandler);
            base.OnDetachingFrom(bindable);
        }

        private void OnEvent(object sender, EventArgs eventArgs)
        {
            // The event args serve as the parameter for both CanExecute and Execute.
            if (Command != null && Command.CanExecute(eventArgs))
            {
                Command.Execute(eventArgs);
            }
        }
    }
}
