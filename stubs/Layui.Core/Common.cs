// Stand-in for Layui.Core's enums, events, messages and commands (Layui.Core,
// Layui.Core.Common.CommonDeviceHid.Enum, Layui.Core.Model, Layui.Core.CustomEvent).
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Prism.Events;

namespace Layui.Core.Common.CommonDeviceHid.Enum
{
    /// <summary>
    /// The tasks the data link carries out.
    /// </summary>
    public enum EnumTaskType
    {
        Scan,
        Query,
        QueryEsc,
        Read,
        Save,
        ChangeId,
        Reset,
        Restart,
        Upgrad,
        UpgradEsc,
        TaskHidStartRead,
        TaskHidStopRead,
        ESC_SET_PARAM_CANCEL,
        ESC_GET_FLIGHT_FAULT,
        ESC_GET_LASTFAULT,
        ESC_GET_FULLCLEAR
    }

    /// <summary>
    /// What a live data callback carries.
    /// </summary>
    public enum EnumCallbackType
    {
        CallbackAddTapData = 1,
        CallbackAddDeviceDataEntity = 2
    }
}

namespace Layui.Core.Model
{
    /// <summary>
    /// What a fault data callback carries.
    /// </summary>
    public enum FaultDataType
    {
        Scandevice = 1,
        ESC_GET_LASTFAULT = 2,
        ESC_INQUIRY_HISTORICAL_DATA = 3,
        ESC_INQUIRY_OTHER_DATA = 4,
        ESC_SET_FULLCLEAR = 5
    }
}

namespace Layui.Core.CustomEvent
{
    /// <summary>
    /// Whether the application shows its loading state, and the text shown with it.
    /// </summary>
    public class GlobalLoadingEvent : PubSubEvent<(bool, string)>
    {
    }
}

namespace Layui.Core
{
    /// <summary>
    /// Delivers messages to the handlers registered under the receiver's name.
    /// </summary>
    public class MessageNotify
    {
        private static readonly MessageNotify _instance = new MessageNotify();
        private readonly Dictionary<string, List<Action<object, int, int, string>>> _handlers =
            new Dictionary<string, List<Action<object, int, int, string>>>();

        public static MessageNotify Instance()
        {
            return _instance;
        }

        public void Register(string name, Action<object, int, int, string> handler)
        {
            lock (_handlers)
            {
                if (!_handlers.TryGetValue(name, out var handlers))
                {
                    handlers = new List<Action<object, int, int, string>>();
                    _handlers[name] = handlers;
                }
                handlers.Add(handler);
            }
        }

        /// <summary>
        /// A message to a name nobody registered is dropped.
        /// </summary>
        public void SendMessage(object sender, string receiver, int type, int value, string text)
        {
            Action<object, int, int, string>[] handlers;
            lock (_handlers)
            {
                if (!_handlers.TryGetValue(receiver, out var registered)) return;
                handlers = registered.ToArray();
            }
            foreach (var handler in handlers) handler(sender, type, value, text);
        }
    }

    public class RelayCommand : ICommand
    {
        private readonly Action _execute;

        public RelayCommand(Action execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _execute();
    }
}
