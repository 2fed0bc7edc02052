// Stand-in for the Crestron host's RAD common library: enums, attributes, results, the
// extension-device property types, and the protocol and transport bases the driver derives from.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Crestron.RAD.Common.Enums;
using Crestron.RAD.Common.Transports;

namespace Crestron.RAD.Common.Enums
{
    /// <summary>
    /// Defines the enums, operation result, programmable-event attribute, extension-device value
    /// types and abstract transport and protocol bases. PropertyValue, ObjectValue and ObjectList
    /// each render their contents as text through IPublishable. An ObjectValue accepts only
    /// property names its ClassDefinition holds and throws KeyNotFoundException for any other name;
    /// an ObjectList joins its objects as "[a | b]". ABaseDriverProtocol calls Poll on a
    /// thread-pool timer while EnableAutoPolling is true, and rebuilds that timer each time the
    /// flag is set, so PollingInterval must be set before polling is enabled. Several constructor
    /// arguments, such as a property's label and type, are not stored.
    /// </summary>
    public enum DevicePropertyType { String, ObjectList }

    public enum OperationResultCode { Success, Error }
}

namespace Crestron.RAD.Common.Attributes.Programming
{
    /// <summary>Marks an event the processor offers to its programmer.</summary>
    [AttributeUsage(AttributeTargets.Event)]
    public sealed class ProgrammableEventAttribute : Attribute
    {
        public ProgrammableEventAttribute(string name)
        {
        }
    }
}

namespace Crestron.RAD.Common.Interfaces
{
    public interface IOperationResult
    {
        OperationResultCode Code { get; }
        string Message { get; }
    }

    public class OperationResult : IOperationResult
    {
        public OperationResult(OperationResultCode code, string message = null)
        {
            Code = code;
            Message = message;
        }

        public OperationResultCode Code { get; }
        public string Message { get; }
    }

    /// <summary>A device the processor initialises once it has created it.</summary>
    public interface ICloudConnected
    {
        void Initialize();
    }

    public interface ISerial
    {
    }
}

namespace Crestron.RAD.Common.Interfaces.ExtensionDevice
{
    /// <summary>What the host publishes of a property, list or object on Commit.</summary>
    internal interface IPublishable
    {
        string Text { get; }
    }

    public class PropertyDefinition
    {
        public PropertyDefinition(string name, string label, DevicePropertyType type, ClassDefinition classDefinition = null)
        {
            Name = name;
        }

        internal string Name { get; }
    }

    public class ClassDefinition
    {
        internal readonly List<PropertyDefinition> Properties = new List<PropertyDefinition>();

        public ClassDefinition(string name)
        {
        }

        public void AddProperty(PropertyDefinition property)
        {
            Properties.Add(property);
        }
    }

    public class PropertyValue<T> : IPublishable
    {
        public T Value { get; set; }
        string IPublishable.Text => Value?.ToString() ?? string.Empty;
    }

    public class ObjectValue : IPublishable
    {
        readonly Dictionary<string, IPublishable> _values = new Dictionary<string, IPublishable>();
        readonly ClassDefinition _class;

        internal ObjectValue(ClassDefinition classDefinition)
        {
            _class = classDefinition;
        }

        /// <summary>The value of one of the class's properties; a name the class lacks throws.</summary>
        public PropertyValue<T> GetValue<T>(string name)
        {
            lock (_values)
            {
                if (!_values.TryGetValue(name, out var value))
                    _values[name] = value = (_class.Properties.Any(p => p.Name == name) ? new PropertyValue<T>() : throw new KeyNotFoundException(name));
                return (PropertyValue<T>)value;
            }
        }

        string IPublishable.Text
        {
            get
            {
                lock (_values)
                    return string.Join(", ", _class.Properties.Where(p => _values.ContainsKey(p.Name)).Select(p => _values[p.Name].Text));
            }
        }
    }

    public class ObjectList : IPublishable
    {
        readonly List<ObjectValue> _objects = new List<ObjectValue>();

        public void AddObject(ObjectValue value)
        {
            lock (_objects) _objects.Add(value);
        }

        string IPublishable.Text
        {
            get { lock (_objects) return "[" + string.Join(" | ", _objects.Select(o => ((IPublishable)o).Text)) + "]"; }
        }
    }
}

namespace Crestron.RAD.Common.Transports
{
    public abstract class ATransportDriver
    {
        public bool IsConnected { get; protected set; }
        public bool IsEthernetTransport { get; protected set; }
        public bool EnableLogging { get; set; }
        public Action<string> CustomLogger { get; set; }
        public bool EnableRxDebug { get; set; }
        public bool EnableTxDebug { get; set; }

        public abstract void Start();
        public abstract void Stop();
        public abstract void SendMethod(string message, params object[] parameters);
    }
}

namespace Crestron.RAD.Common.BasicDriver
{
    /// <summary>A validated message received from the transport.</summary>
    public class ValidatedRxData
    {
    }

    public abstract class ABaseDriverProtocol : IDisposable
    {
        readonly object _pollSync = new object();
        Timer _pollTimer;

        protected ABaseDriverProtocol(ATransportDriver transport, byte id)
        {
            Transport = transport;
        }

        protected ATransportDriver Transport { get; set; }
        public bool EnableLogging { get; set; }
        public Action<string> CustomLogger { get; set; }

        /// <summary>Milliseconds between automatic polls.</summary>
        public int PollingInterval { get; set; }

        /// <summary>While true, Poll runs every PollingInterval ms.</summary>
        public bool EnableAutoPolling
        {
            get { lock (_pollSync) return _pollTimer != null; }
            set
            {
                lock (_pollSync)
                {
                    _pollTimer?.Dispose();
                    _pollTimer = value ? new Timer(_ => Poll(), null, PollingInterval, PollingInterval) : null;
                }
            }
        }

        /// <summary>The host hands the driver's data here; nothing in this stand-in reads it.</summary>
        public virtual void Initialize(object driverData)
        {
        }

        protected abstract void Poll();
        protected abstract void ConnectionChangedEvent(bool connection);
        protected abstract void ChooseDeconstructMethod(ValidatedRxData validatedData);
        public abstract void SetUserAttribute(string attributeId, string attributeValue);

        public virtual void Dispose()
        {
            EnableAutoPolling = false;
        }
    }
}
