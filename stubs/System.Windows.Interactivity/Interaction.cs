// Stand-in for System.Windows.Interactivity: behaviors, event triggers and the command action.
// Behaviors, triggers and actions are Freezables kept in collections held by the element, so
// their bindings see the element's DataContext.
using System.Collections.Specialized;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactivity", "System.Windows.Interactivity")]

namespace System.Windows.Interactivity
{
    /// <summary>
    /// Something that is attached to one element while it is in that element's collection.
    /// </summary>
    public abstract class AttachableObject : Freezable
    {
        internal abstract void Attach(DependencyObject associatedObject);

        internal abstract void Detach();

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    /// <summary>
    /// A collection that attaches each item to its owner and detaches it when it is removed.
    /// </summary>
    public class AttachableCollection<T> : FreezableCollection<T> where T : AttachableObject
    {
        private DependencyObject _owner;

        public AttachableCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        internal void Attach(DependencyObject owner)
        {
            _owner = owner;
            foreach (var item in this) item.Attach(owner);
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_owner == null) return;
            if (e.OldItems != null)
                foreach (T item in e.OldItems) item.Detach();
            if (e.NewItems != null)
                foreach (T item in e.NewItems) item.Attach(_owner);
        }

        protected override Freezable CreateInstanceCore()
        {
            return new AttachableCollection<T>();
        }
    }

    public abstract class Behavior : AttachableObject
    {
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected T AssociatedObject { get; private set; }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }

        /// <summary>
        /// No check is made for an element that is already attached, unlike
        /// System.Windows.Interactivity, which throws when one behavior instance is attached to a
        /// second element.
        /// </summary>
        internal override void Attach(DependencyObject associatedObject)
        {
            AssociatedObject = (T)associatedObject;
            OnAttached();
        }

        internal override void Detach()
        {
            if (AssociatedObject == null) return;
            OnDetaching();
            AssociatedObject = null;
        }
    }

    public abstract class TriggerAction : AttachableObject
    {
        internal abstract void Invoke(object parameter);

        /// <summary>
        /// Empty here, so an action is told nothing about the element, unlike
        /// System.Windows.Interactivity, where attaching a TriggerAction sets its AssociatedObject.
        /// </summary>
        internal override void Attach(DependencyObject associatedObject)
        {
        }

        internal override void Detach()
        {
        }
    }

    [ContentProperty("Actions")]
    public abstract class TriggerBase : AttachableObject
    {
        public static readonly DependencyProperty ActionsProperty =
            DependencyProperty.Register("Actions", typeof(AttachableCollection<TriggerAction>), typeof(TriggerBase));

        protected TriggerBase()
        {
            SetValue(ActionsProperty, new AttachableCollection<TriggerAction>());
        }

        public AttachableCollection<TriggerAction> Actions => (AttachableCollection<TriggerAction>)GetValue(ActionsProperty);

        protected void InvokeActions(object parameter)
        {
            foreach (var action in Actions) action.Invoke(parameter);
        }
    }

    /// <summary>
    /// Runs its actions when the element raises the event named by EventName.
    /// </summary>
    public class EventTrigger : TriggerBase
    {
        /// <summary>
        /// The default here is null, so a trigger with no EventName never fires; in
        /// System.Windows.Interactivity EventName defaults to Loaded.
        /// </summary>
        public static readonly DependencyProperty EventNameProperty =
            DependencyProperty.Register("EventName", typeof(string), typeof(EventTrigger), new PropertyMetadata(null, OnEventNameChanged));

        private DependencyObject _source;
        private EventInfo _event;
        private Delegate _handler;

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        internal override void Attach(DependencyObject associatedObject)
        {
            _source = associatedObject;
            Subscribe();
        }

        internal override void Detach()
        {
            Unsubscribe();
            _source = null;
        }

        private static void OnEventNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var trigger = (EventTrigger)d;
            trigger.Unsubscribe();
            trigger.Subscribe();
        }

        private void Subscribe()
        {
            if (_source == null || string.IsNullOrEmpty(EventName)) return;
            _event = _source.GetType().GetEvent(EventName);
            if (_event == null) return;
            var method = typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance);
            _handler = Delegate.CreateDelegate(_event.EventHandlerType, this, method);
            _event.AddEventHandler(_source, _handler);
        }

        private void Unsubscribe()
        {
            if (_event != null && _handler != null) _event.RemoveEventHandler(_source, _handler);
            _event = null;
            _handler = null;
        }

        private void OnEvent(object sender, EventArgs e)
        {
            InvokeActions(e);
        }
    }

    /// <summary>
    /// Executes Command with CommandParameter when the command can execute.
    /// </summary>
    public class InvokeCommandAction : TriggerAction
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(InvokeCommandAction));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(InvokeCommandAction));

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

        internal override void Invoke(object parameter)
        {
            var command = Command;
            if (command != null && command.CanExecute(CommandParameter))
                command.Execute(CommandParameter);
        }
    }

    public static class Interaction
    {
        private static readonly DependencyProperty ShadowBehaviorsProperty =
            DependencyProperty.RegisterAttached("ShadowBehaviors", typeof(AttachableCollection<Behavior>), typeof(Interaction));

        private static readonly DependencyProperty ShadowTriggersProperty =
            DependencyProperty.RegisterAttached("ShadowTriggers", typeof(AttachableCollection<TriggerBase>), typeof(Interaction));

        public static AttachableCollection<Behavior> GetBehaviors(DependencyObject obj)
        {
            return GetCollection<Behavior>(obj, ShadowBehaviorsProperty);
        }

        public static AttachableCollection<TriggerBase> GetTriggers(DependencyObject obj)
        {
            return GetCollection<TriggerBase>(obj, ShadowTriggersProperty);
        }

        private static AttachableCollection<T> GetCollection<T>(DependencyObject obj, DependencyProperty property) where T : AttachableObject
        {
            var collection = (AttachableCollection<T>)obj.GetValue(property);
            if (collection == null)
            {
                collection = new AttachableCollection<T>();
                obj.SetValue(property, collection);
                collection.Attach(obj);
            }
            return collection;
        }
    }
}
