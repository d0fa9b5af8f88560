// Stand-in for the Microsoft.Xaml.Behaviors.Wpf package (not served): the event-to-command bridge a
// view places as <i:Interaction.Triggers><i:EventTrigger EventName="..."><i:InvokeCommandAction .../>,
// which hands an element's event to a view model's command (with the event's args when asked).
using System;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// The attached trigger list of an element.
    /// </summary>
    public static class Interaction
    {
        // Registered under another name, so XAML fills the list that GetTriggers creates.
        private static readonly DependencyProperty TriggersProperty = DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction));

        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            if (obj.GetValue(TriggersProperty) is TriggerCollection triggers)
                return triggers;
            triggers = new TriggerCollection(obj);
            obj.SetValue(TriggersProperty, triggers);
            return triggers;
        }
    }

    /// <summary>
    /// Triggers attached to one element; a trigger is attached as it is added.
    /// </summary>
    public class TriggerCollection : FreezableCollection<EventTrigger>
    {
        private readonly DependencyObject associatedObject;

        internal TriggerCollection(DependencyObject associatedObject)
        {
            this.associatedObject = associatedObject;
            ((INotifyCollectionChanged)this).CollectionChanged += (s, e) =>
            {
                foreach (EventTrigger trigger in e.NewItems ?? Array.Empty<EventTrigger>())
                    trigger.Attach(this.associatedObject);
            };
        }

        protected override Freezable CreateInstanceCore() => new TriggerCollection(associatedObject);
    }

    /// <summary>
    /// Runs its actions when the element raises the event named <see cref="EventName"/>.
    /// </summary>
    [ContentProperty(nameof(Actions))]
    public class EventTrigger : Freezable
    {
        public static readonly DependencyProperty ActionsProperty = DependencyProperty.Register(nameof(Actions), typeof(FreezableCollection<InvokeCommandAction>), typeof(EventTrigger));

        public EventTrigger()
        {
            SetValue(ActionsProperty, new FreezableCollection<InvokeCommandAction>());
        }

        public string EventName { get; set; }

        public FreezableCollection<InvokeCommandAction> Actions => (FreezableCollection<InvokeCommandAction>)GetValue(ActionsProperty);

        internal void Attach(DependencyObject associatedObject)
        {
            var event_info = associatedObject.GetType().GetEvent(EventName, BindingFlags.Public | BindingFlags.Instance);
            event_info?.AddEventHandler(associatedObject, Delegate.CreateDelegate(event_info.EventHandlerType, this, GetType().GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance)));
        }

        private void OnEvent(object sender, EventArgs e)
        {
            foreach (var action in Actions)
                action.Invoke(e);
        }

        protected override Freezable CreateInstanceCore() => new EventTrigger();
    }

    /// <summary>
    /// Executes <see cref="Command"/> with <see cref="CommandParameter"/>, or with the event's args
    /// when <see cref="PassEventArgsToCommand"/> is set.
    /// </summary>
    public class InvokeCommandAction : Freezable
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(InvokeCommandAction));
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(nameof(CommandParameter), typeof(object), typeof(InvokeCommandAction));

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

        public bool PassEventArgsToCommand { get; set; }

        internal void Invoke(EventArgs e)
        {
            var parameter = PassEventArgsToCommand ? e : CommandParameter;
            if (Command != null && Command.CanExecute(parameter))
                Command.Execute(parameter);
        }

        protected override Freezable CreateInstanceCore() => new InvokeCommandAction();
    }
}
