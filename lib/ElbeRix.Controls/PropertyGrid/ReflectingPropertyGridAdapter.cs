using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ElbeRix.Controls.TypeControls;
using ElbeRix.Framework;

namespace ElbeRix.Controls.PropertyGrid
{
    /// <summary>
    /// Shows the public properties of one object that have a setter (getter-only ones are
    /// computed, nothing to set), one row each, in declaration order. Before a row is made,
    /// <see cref="BeforeDisplayProperty"/> lets the owner put its own editor or nested adapter in
    /// it, or leave the property out; otherwise a plain editor for the property type writes
    /// straight into the object.
    /// </summary>
    public class ReflectingPropertyGridAdapter : PropertyGridAdapter
    {
        private readonly object target;
        private readonly Predicate<string> validator;
        private readonly Dictionary<string, Control> overrides = new Dictionary<string, Control>();
        private readonly Dictionary<string, List<Action<object>>> changeHandlers = new Dictionary<string, List<Action<object>>>();
        private List<PropertyItem> createdItems = new List<PropertyItem>();

        public ReflectingPropertyGridAdapter(object target)
            : this(target, null)
        {
        }

        /// <param name="validator">Gets a property name and tells whether its value is valid; null
        /// takes every value as valid.</param>
        public ReflectingPropertyGridAdapter(object target, Predicate<string> validator)
        {
            this.target = target;
            this.validator = validator;
            IsExpanded = true;
        }

        public event EventHandler<BeforeDisplayPropertyEventArgs> BeforeDisplayProperty;

        public event EventHandler<IsValidValueNeededEventArgs> IsValidValueNeeded;

        public object Target => target;

        /// <summary>Properties never shown.</summary>
        public List<PropertyInfo> IgnoreProperties { get; } = new List<PropertyInfo>();

        /// <summary>All plain editors are disabled.</summary>
        public bool ReadOnly { get; set; }

        /// <summary>The rows made the last time the grid showed this adapter.</summary>
        public IEnumerable<PropertyItem> CreatedItems => createdItems;

        public override bool IsAllItemsValid => createdItems.All(i => i.IsValid && (i.SubAdapter == null || i.SubAdapter.IsAllItemsValid));

        /// <summary>Shows the given editor for the property instead of the plain one.</summary>
        public void Override(string propertyName, Control editor)
        {
            overrides[propertyName] = editor;
        }

        /// <summary>Calls the handler with the new value whenever the property changes.</summary>
        public void RegisterForPropertyChangeNotification(string propertyName, Action<object> handler)
        {
            if (!changeHandlers.TryGetValue(propertyName, out var handlers))
                changeHandlers[propertyName] = handlers = new List<Action<object>>();
            handlers.Add(handler);
        }

        /// <summary>Tells the registered handlers and the grid that a custom editor changed a property.</summary>
        public void NotifyPropertyValueChanged(PropertyInfo property, object owner)
        {
            var value = property.GetValue(owner ?? target);
            var item = GetItem(property);
            if (item != null)
                item.IsValid = item.ValueIsValid && (validator == null || validator(property.Name));
            if (changeHandlers.TryGetValue(property.Name, out var handlers))
                foreach (var handler in handlers.ToList())
                    handler(value);
            OnPropertyChanged(item, value);
        }

        public PropertyItem GetItem(PropertyInfo property)
        {
            return property == null ? null : createdItems.FirstOrDefault(i => i.PropertyInfo.Name == property.Name);
        }

        public override IEnumerable<IPropertyGridItem> GetItems()
        {
            createdItems = new List<PropertyItem>();
            if (target == null)
                return createdItems;

            var properties = target.GetType()
                .GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
                .Where(p => p.GetCustomAttribute<BrowsableAttribute>(true)?.Browsable != false)
                .Where(p => IgnoreProperties.All(i => i == null || i.Name != p.Name))
                .Where(IsShown)
                .OrderBy(p => p.MetadataToken);

            foreach (var property in properties)
            {
                var args = new BeforeDisplayPropertyEventArgs(this, property, target);
                if (overrides.TryGetValue(property.Name, out var overridden))
                    args.Control = overridden;
                BeforeDisplayProperty?.Invoke(this, args);
                if (args.Cancel)
                    continue;

                var item = new PropertyItem(property)
                {
                    Name = GetFriendlyName(property),
                    Category = property.GetCustomAttribute<CategoryAttribute>(true)?.Category,
                    ToolTip = property.GetCustomAttribute<DescriptionAttribute>(true)?.Description,
                    Image = args.Image,
                    SubAdapter = args.SubAdapter,
                    IsValid = validator == null || validator(property.Name)
                };
                item.Control = args.Control ?? (args.SubAdapter == null ? CreateEditor(item) : null);
                if (args.SubAdapter != null)
                    args.SubAdapter.PropertyChanged += OnPropertyChanged;
                createdItems.Add(item);
            }

            return createdItems;
        }

        /// <summary>Whether the property gets a row at all.</summary>
        protected virtual bool IsShown(PropertyInfo property)
        {
            return true;
        }

        /// <summary>Whether the plain editor may change the property; [ReadOnly(true)] ones may not.</summary>
        protected virtual bool IsEditable(PropertyInfo property)
        {
            return property.GetCustomAttribute<ReadOnlyAttribute>(true)?.IsReadOnly != true;
        }

        public static string GetFriendlyName(PropertyInfo property)
        {
            return FriendlyNameAttribute.GetOrNull(property)
                   ?? property.GetCustomAttribute<DisplayNameAttribute>(true)?.DisplayName
                   ?? property.Name;
        }

        private Control CreateEditor(PropertyItem item)
        {
            var property = item.PropertyInfo;
            var value = property.GetValue(target);
            var type = property.PropertyType;
            var simple = type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                         || type == typeof(DateTime) || type == typeof(Guid) || type == typeof(TimeSpan)
                         || Nullable.GetUnderlyingType(type) != null;
            var editable = !ReadOnly && property.CanWrite && property.GetSetMethod() != null && IsEditable(property);

            if (!simple)
                return new TextBox { Text = value?.ToString() ?? string.Empty, ReadOnly = true, BorderStyle = BorderStyle.None };

            var control = new TypeControl { BorderStyle = BorderStyle.None };
            control.Bind(type, null, (newValue, isScript) =>
            {
                var args = new IsValidValueNeededEventArgs(property, newValue);
                IsValidValueNeeded?.Invoke(this, args);
                item.ValueIsValid = args.IsValid;
                property.SetValue(target, newValue);
                NotifyPropertyValueChanged(property, target);
            });
            control.SetValue(value, false);
            control.Enabled = editable;
            return control;
        }

        /// <summary>A row for one property.</summary>
        public class PropertyItem : IPropertyGridItem
        {
            public PropertyItem(PropertyInfo propertyInfo)
            {
                PropertyInfo = propertyInfo;
            }

            public PropertyInfo PropertyInfo { get; }

            public string Name { get; set; }

            public string Category { get; set; }

            public string ToolTip { get; set; }

            public Image Image { get; set; }

            public Control Control { get; set; }

            public IAmazingPropertyGridAdapter SubAdapter { get; set; }

            public bool IsValid { get; set; }

            /// <summary>What <see cref="IsValidValueNeeded"/> said of the last value typed.</summary>
            internal bool ValueIsValid { get; set; } = true;
        }

        /// <summary>
        /// Set <see cref="Control"/> or <see cref="SubAdapter"/> to show your own editor for the
        /// property, or <see cref="Cancel"/> to leave it out.
        /// </summary>
        public class BeforeDisplayPropertyEventArgs : EventArgs
        {
            public BeforeDisplayPropertyEventArgs(ReflectingPropertyGridAdapter adapter, PropertyInfo propertyInfo, object owner)
            {
                Adapter = adapter;
                PropertyInfo = propertyInfo;
                Owner = owner;
            }

            public ReflectingPropertyGridAdapter Adapter { get; }

            public PropertyInfo PropertyInfo { get; }

            /// <summary>The object whose property is shown.</summary>
            public object Owner { get; }

            public Control Control { get; set; }

            public IAmazingPropertyGridAdapter SubAdapter { get; set; }

            public Image Image { get; set; }

            public bool Cancel { get; set; }
        }

        /// <summary>Asked before a plain editor stores a value; set IsValid false to mark it invalid.</summary>
        public class IsValidValueNeededEventArgs : EventArgs
        {
            public IsValidValueNeededEventArgs(PropertyInfo property, object value)
            {
                Property = property;
                Value = value;
            }

            public PropertyInfo Property { get; }

            public object Value { get; }

            public bool IsValid { get; set; } = true;
        }
    }
}
