/*
 * Tracks one value so a change monitor can tell whether it differs from a baseline. Each set
 * stores the value, registers the change with the owner's PropertyMonitor if one exists, and
 * raises ValueChanged even when the value is unchanged. When the monitor reports a reset, the
 * value held just before the set is deep-cloned as the new baseline.
 */
using System;
using System.Runtime.CompilerServices;
using ElbeRix.Flow.Designer.Util;

namespace ElbeRix.Flow.Designer.Canvas.Monitoring
{
	public class MonitoredProperty<T> : MonitoredProperty
	{
		private T _initialValue;
		private T _value;
		private readonly IMonitoredObject _monitoredObject;

		public MonitoredProperty(IMonitoredObject monitoredObject)
		{
			_monitoredObject = monitoredObject;
		}

		public override IMonitoredObject MonitoredObject => _monitoredObject;

		public event EventHandler ValueChanged;

		public Func<T, T, bool> ValuesDifferFunction { get; set; }

		public T Value
		{
			get { return _value; }
			set
			{
				SetValueWithoutRaisingEvent(value);
				OnValueChanged(this, null);
			}
		}

		public void SetValueWithoutRaisingEvent(T value)
        {
            var oldValue = _value;
			_value = value;
			bool initialValueWasReset = false;
			_monitoredObject.PropertyMonitor?.RegisterPropertyChange(this, out initialValueWasReset);
			if (initialValueWasReset)
			{
				_initialValue = DeepClone.Clone(oldValue);
            }
		}

		/// <summary>
		/// Uses ValuesDifferFunction when it is set, otherwise null checks and Equals. For example,
		/// a null baseline with current value "a" gives true.
		/// </summary>
		public override bool ValueHasChanged
		{
			get
			{
				if (ValuesDifferFunction != null)
				{
					return ValuesDifferFunction(_initialValue, _value);
				}
				if (_value == null && _initialValue != null)
				{
					return true;
				}
				if (_value == null && _initialValue == null)
				{
					return false;
				}
				return _value != null && !_value.Equals(_initialValue);
			}
		}

		protected virtual void OnValueChanged(object sender, EventArgs args)
		{
			ValueChanged?.Invoke(this, args);
		}

		public override object ValueAsObject => _value;

		public override object InitialValueAsObject => _initialValue;

		/// <summary>
		/// Sets the value without registering it with the monitor, so the baseline stays, but still
		/// raises ValueChanged.
		/// </summary>
		public override void PutValue(object value)
		{
			_value = (T) value;
			OnValueChanged(this, null);
		}

		public T InitialValue => _initialValue;
    }

	public abstract class MonitoredProperty
	{
		public abstract object ValueAsObject { get; }
		public abstract object InitialValueAsObject { get; }
		public abstract bool ValueHasChanged { get; }
		public abstract IMonitoredObject MonitoredObject { get; }
		public abstract void PutValue(object value);
	}
}
