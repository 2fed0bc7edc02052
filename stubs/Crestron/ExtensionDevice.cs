// Stand-in for the Crestron host's extension-device base. It keeps the device's properties,
// object lists and user attributes; Commit publishes what changed, and the host prints it.
// RunCommand and SetUserAttribute are the entries the processor calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Crestron.RAD.Common.BasicDriver;
using Crestron.RAD.Common.Interfaces;
using Crestron.RAD.Common.Interfaces.ExtensionDevice;
using Crestron.RAD.Common.Transports;
using Crestron.SimplSharp;

namespace Crestron.RAD.DeviceTypes.ExtensionDevice
{
    public abstract class AExtensionDevice : IDisposable
    {
        readonly object _sync = new object();
        readonly List<KeyValuePair<string, IPublishable>> _items = new List<KeyValuePair<string, IPublishable>>();
        readonly Dictionary<string, string> _published = new Dictionary<string, string>();
        readonly Dictionary<string, (string Label, string Value)> _userAttributes = new Dictionary<string, (string Label, string Value)>();

        public byte Id { get; set; }
        public bool Connected { get; protected set; }
        public bool EnableLogging { get; set; }
        public object DriverData { get; set; }
        protected bool InternalEnableLogging => EnableLogging;
        protected Action<string> InternalCustomLogger { get; }
        protected bool InternalEnableRxDebug { get; }
        protected bool InternalEnableTxDebug { get; }
        protected ATransportDriver ConnectionTransport { get; set; }
        protected ABaseDriverProtocol DeviceProtocol { get; set; }

        /// <summary>What the last Commit of each property or list published, by name.</summary>
        public IReadOnlyDictionary<string, string> Published
        {
            get { lock (_sync) return new Dictionary<string, string>(_published); }
        }

        /// <summary>The current value of each property or list, committed or not, by name.</summary>
        public IReadOnlyDictionary<string, string> ReadValues()
        {
            lock (_sync) return _items.ToDictionary(i => i.Key, i => i.Value.Text);
        }

        public IReadOnlyDictionary<string, (string Label, string Value)> UserAttributes
        {
            get { lock (_sync) return new Dictionary<string, (string Label, string Value)>(_userAttributes); }
        }

        /// <summary>The processor hands an installer's user attribute to the device's protocol.</summary>
        public void SetUserAttribute(string attributeId, string attributeValue)
        {
            DeviceProtocol?.SetUserAttribute(attributeId, attributeValue);
        }

        /// <summary>The processor runs a command of the device, as a button press does.</summary>
        public IOperationResult RunCommand(string command, string[] parameters)
        {
            return DoCommand(command, parameters ?? new string[0]);
        }

        protected abstract IOperationResult DoCommand(string command, string[] parameters);
        protected abstract IOperationResult SetDriverPropertyValue<T>(string propertyKey, T value);

        protected void Log(string message)
        {
            if (InternalEnableLogging) (InternalCustomLogger ?? CrestronConsole.PrintLine)(message);
        }

        protected PropertyValue<T> CreateProperty<T>(PropertyDefinition definition)
        {
            var property = new PropertyValue<T>();
            Register(definition.Name, property);
            return property;
        }

        protected ClassDefinition CreateClassDefinition(string name)
        {
            return new ClassDefinition(name);
        }

        protected ObjectList CreateList(PropertyDefinition definition)
        {
            var list = new ObjectList();
            Register(definition.Name, list);
            return list;
        }

        protected ObjectValue CreateObject(ClassDefinition classDefinition)
        {
            return new ObjectValue(classDefinition);
        }

        void Register(string name, IPublishable item)
        {
            lock (_sync) _items.Add(new KeyValuePair<string, IPublishable>(name, item));
        }

        /// <summary>Publishes every property and list whose value changed since the last Commit.</summary>
        protected void Commit()
        {
            lock (_sync)
            {
                foreach (var item in _items)
                {
                    string text = item.Value.Text;
                    if (_published.TryGetValue(item.Key, out var old) && old == text) continue;
                    _published[item.Key] = text;
                    CrestronConsole.PrintLine("[host] published " + item.Key + " = " + text);
                }
            }
        }

        protected void ModifyUserAttribute(string attributeId, string label, string value)
        {
            lock (_sync) _userAttributes[attributeId] = (label, value);
            CrestronConsole.PrintLine("[host] user attribute " + attributeId + " = " + value + " (" + label + ")");
        }

        /// <summary>The processor asks the device to connect; the base has no connection of its own.</summary>
        public virtual void Connect()
        {
        }

        public virtual void Disconnect()
        {
        }

        /// <summary>The host disposes the device's protocol with the device.</summary>
        public virtual void Dispose()
        {
            DeviceProtocol?.Dispose();
        }
    }
}
