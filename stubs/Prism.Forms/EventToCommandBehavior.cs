// Stand-in for Prism.Forms' EventToCommandBehavior (Prism.Behaviors): attached to a view, it follows the view's
// BindingContext, subscribes to the view's event named EventName and runs Command (with the event's args) when it fires.
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Prism.Behaviors
{
    public class EventToCommandBehavior : Behavior<View>
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior), null);

        View view;
        EventInfo eventInfo;
        Delegate handler;

        public string EventName { get; set; }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            view = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnViewBindingContextChanged;
            eventInfo = bindable.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"{bindable.GetType().Name} has no event {EventName}");
            handler = GetType().GetTypeInfo().GetDeclaredMethod(nameof(OnEvent)).CreateDelegate(eventInfo.EventHandlerType, this);
            eventInfo.AddEventHandler(bindable, handler);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            eventInfo.RemoveEventHandler(bindable, handler);
            bindable.BindingContextChanged -= OnViewBindingContextChanged;
            view = null;
            base.OnDetachingFrom(bindable);
        }

        void OnViewBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = view.BindingContext;
        }

        /// <summary>
        /// The raw event args always go to the command; Prism's version can pass CommandParameter
        /// instead or convert the args through EventArgsConverter or EventArgsParameterPath.
        /// </summary>
        void OnEvent(object sender, object eventArgs)
        {
            if (Command != null && Command.CanExecute(eventArgs))
            {
                Command.Execute(eventArgs);
            }
        }
    }
}
