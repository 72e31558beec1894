/*
 * Records edits to monitored objects since the last Reset: created objects, deleted objects and
 * property changes, each held once in a set. Every registration raises RegisterChange with null
 * event args. HasRecordedChanges decides whether what was recorded amounts to a real change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Designer.Canvas.Monitoring;


namespace ElbeRix.Flow.Designer.Canvas {
  public class Monitor {
    private readonly HashSet<IMonitoredObject> _createdObjects = new HashSet<IMonitoredObject>();
    private readonly HashSet<IMonitoredObject> _deletedObjects = new HashSet<IMonitoredObject>();
    private readonly HashSet<MonitoredProperty> _changedProperties = new HashSet<MonitoredProperty>();

    public void Reset() {
      _changedProperties.Clear();
      _createdObjects.Clear();
      _deletedObjects.Clear();
    }
    public event EventHandler RegisterChange;  // kind of flag thrown if monitor receives any change

    protected virtual void OnRegisterChange(object sender, EventArgs args) {
      var handler = RegisterChange;
      if (handler != null) handler(sender, args);
    }
    /// <summary>
    /// Objects both created and deleted since Reset are temporary and do not count. The result is
    /// true if any created object survives, otherwise true if there are deletions and no property
    /// registrations. Failing both, it is true only when a property's value differs from its
    /// initial value on a non-temporary object.
    /// </summary>
    public bool HasRecordedChanges {
      get {
        var temporaryObjects = _createdObjects.Where(o => _deletedObjects.Contains(o));
        if ((_createdObjects.Any() || _deletedObjects.Any()) && _createdObjects.Any(o => !_deletedObjects.Contains(o))) {
          return true;
        }
        if (!_changedProperties.Any() && _deletedObjects.Any()) {
          return true;
        }
        return _changedProperties.Any(p => p.ValueHasChanged && !temporaryObjects.Contains(p.MonitoredObject));
      }
    }
    public IEnumerable<MonitoredProperty> ChangedProperties {
      get {
        return _changedProperties;
      }
    }
    public IEnumerable<IMonitoredObject> CreatedObjects {
      get {
        return _createdObjects;
      }
    }
    public IEnumerable<IMonitoredObject> DeletedObjects {
      get {
        return _deletedObjects;
      }
    }
    /// <summary>
    /// saveInitial is true only on a property's first registration since Reset, so the caller
    /// stores that property's initial value once.
    /// </summary>
    public void RegisterPropertyChange(MonitoredProperty prop, out bool saveInitial) {
      saveInitial = !_changedProperties.Contains(prop);
      _changedProperties.Add(prop);
      OnRegisterChange(this, null);
    }
    public void RegisterMonitoredObjectCreation(IMonitoredObject obj) {
      _createdObjects.Add(obj);
      OnRegisterChange(this, null);
    }
    public void RegisterMonitoredObjectDeletion(IMonitoredObject obj) {
      _deletedObjects.Add(obj);
      OnRegisterChange(this, null);
    }
  }
}
