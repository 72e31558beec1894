/*
 * Snapshot of one undoable step: the changed properties, created objects and deleted objects, plus
 * a label, an identifier and view states from before and after. Do and Undo replay the step
 * through an IMonitoredObjectOwner, which revives or kills the objects, while property values are
 * written back directly.
 */
using System.Collections.Generic;
using System.Linq;
using ElbeRix.Flow.Designer.Canvas.Monitoring;
using ElbeRix.Flow.Designer.Util;

namespace ElbeRix.Flow.Designer.Canvas {
  internal class Revision {
    private readonly PropertyChange[] _changedProperties;
    private readonly IMonitoredObject[] _createdObjects;
    private readonly IMonitoredObject[] _deletedObjects;

    public Revision(IEnumerable<MonitoredProperty> changedProperties, IEnumerable<IMonitoredObject> createdObjects,IEnumerable<IMonitoredObject> deletedObjects,string text,object identifier,object viewStateBefore,object viewStateAfter) {
      Text = text;
      Identifier = identifier;
      ViewStateBefore = viewStateBefore;
      ViewStateAfter = viewStateAfter;
      // The collections are copied into arrays, so later changes to the source collections do not
      // alter the revision. The new value is deep-cloned, while the original value is stored as
      // InitialValueAsObject returns it.
      _changedProperties = changedProperties.Select(p => new PropertyChange { Property = p, OriginalValue = p.InitialValueAsObject, NewValue = DeepClone.Clone<object>(p.ValueAsObject) }).ToArray();
      _createdObjects = createdObjects.ToArray();
      _deletedObjects = deletedObjects.ToArray();
    }
    public object Identifier {
      get;
      set;
    }
    public object ViewStateBefore {
      get;
      set;
    }

    public object ViewStateAfter {
      get;
      set;
    }
    public string Text {
      get;
      set;
    }
    /// <summary>
    /// Reverse of Do: deleted objects are revived before properties are restored, and created
    /// objects are removed only after that.
    /// </summary>
    public void Undo(IMonitoredObjectOwner owner) {
      foreach (var o in _deletedObjects) {
        owner.ReviveObject(o);
      }
      foreach (var p in _changedProperties) {
        p.Property.PutValue(p.OriginalValue);
      }
      foreach (var o in _createdObjects) {
        owner.KillObject(o);
      }
    }

    public void Do(IMonitoredObjectOwner owner) {
      foreach (var o in _createdObjects) {
        owner.ReviveObject(o);
      }
      foreach (var p in _changedProperties) {
        p.Property.PutValue(p.NewValue);
      }
      foreach (var o in _deletedObjects) {
        owner.KillObject(o);
      }
    }

    private class PropertyChange {

      public object OriginalValue {
        get;
        set;
      }
      public object NewValue {
        get;
        set;
      }
      public MonitoredProperty Property {
        get;
        set;
      }
    }
  }
}
