// Stand-in for the host's property grid library (torneTec.Visualization): the attributes that
// src/ puts on its settings, read by the framework's PropertyGrid where they derive from its own,
// the LED display and list interfaces, and the restricted enum drop-down. Not the host's code.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace torneTec.Visualization
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class HelpIDAttribute : Attribute
    {
        public HelpIDAttribute(int helpID)
        {
            HelpID = helpID;
        }

        public int HelpID { get; }
    }
}

namespace torneTec.Visualization.PropertyGrid
{
    /// <summary>Reads a text from the resource class (full name) in the assembly that an attribute names.</summary>
    internal static class ResourceText
    {
        public static string Get(string key, string resourceClass, string assembly)
        {
            Type type = Type.GetType(resourceClass + ", " + assembly, false);
            PropertyInfo property = type?.GetProperty(key, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            return property?.GetValue(null) as string ?? key;
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class LocalizableDisplayNameAttribute : DisplayNameAttribute
    {
        public LocalizableDisplayNameAttribute(string key, string resourceClass, string assembly)
            : base(ResourceText.Get(key, resourceClass, assembly))
        {
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class LocalizableDescriptionAttribute : DescriptionAttribute
    {
        public LocalizableDescriptionAttribute(string key, string resourceClass, string assembly)
            : base(ResourceText.Get(key, resourceClass, assembly))
        {
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class LocalizableCategoryAttribute : CategoryAttribute
    {
        public LocalizableCategoryAttribute(string key, string resourceClass, string assembly, int order)
            : base(ResourceText.Get(key, resourceClass, assembly))
        {
            Order = order;
        }

        public int Order { get; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class SortOrderAttribute : Attribute
    {
        public SortOrderAttribute(int order) { Order = order; }
        public int Order { get; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class UnitAttribute : Attribute
    {
        public UnitAttribute(string unit) { Unit = unit; }
        public string Unit { get; }
    }

    /// <summary>The property is editable only while the named property has the given value.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class DependencyInvokeBindingAttribute : Attribute
    {
        public DependencyInvokeBindingAttribute(string propertyName, object value)
        {
            PropertyName = propertyName;
            Value = value;
        }

        public string PropertyName { get; }
        public object Value { get; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class DependencyMasterAttribute : Attribute
    {
        public DependencyMasterAttribute(string id) { Id = id; }
        public string Id { get; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class DependencyBindingAttribute : Attribute
    {
        public DependencyBindingAttribute(string masterId, bool value)
        {
            MasterId = masterId;
            Value = value;
        }

        public string MasterId { get; }
        public bool Value { get; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class OwnerDrawCellAttribute : Attribute
    {
        public OwnerDrawCellAttribute(Type cellType) { CellType = cellType; }
        public Type CellType { get; }
    }

    public enum DisplayFormat { Default, GroupSeparator }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class DisplayFormatAttribute : Attribute
    {
        public DisplayFormatAttribute(DisplayFormat format) { Format = format; }
        public DisplayFormat Format { get; }
    }

    public enum CellAlignment { TopLeft, ImageLeftFollowingText }

    public enum ImageTextRelation { ImageLeftOfText, TextInFrontOfImage }

    /// <summary>A row of LEDs that an owner-drawn cell shows.</summary>
    public interface ILedDisplay
    {
        int Count { get; }
        CellAlignment CellAlignment { get; }
        ImageTextRelation ImageTextRelation { get; }
        Color GetColor(int index);
        string GetString(int index);
    }

    /// <summary>The cell that draws an <see cref="ILedDisplay"/> with glyphs; named by OwnerDrawCell.</summary>
    public class OwnerDrawGlyphLedCell { }

    /// <summary>The cell that draws an <see cref="ILedDisplay"/> as LEDs; named by OwnerDrawCell.</summary>
    public class OwnerDrawLedCell { }

    public interface IPropertyGridBaseList
    {
        int Count { get; }
        object Item(int index);
        Type ListItemType { get; }
    }

    public interface IRestrictEnumeration
    {
        bool IsValidEnumValue(string interfaceProperty, Type enumType, object value);
    }

    /// <summary>A drop-down of the enum values that the instance's IsValidEnumValue allows.</summary>
    public class RestrictedEnumUITypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            IWindowsFormsEditorService editorService = provider?.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (editorService == null || context?.PropertyDescriptor == null)
            {
                return value;
            }
            Type enumType = context.PropertyDescriptor.PropertyType;
            IRestrictEnumeration restriction = context.Instance as IRestrictEnumeration;
            ListBox list = new ListBox { BorderStyle = BorderStyle.None };
            foreach (object enumValue in Enum.GetValues(enumType))
            {
                if (restriction == null || restriction.IsValidEnumValue(context.PropertyDescriptor.Name, enumType, enumValue))
                {
                    list.Items.Add(enumValue);
                }
            }
            list.SelectedItem = value;
            list.Click += (sender, e) => editorService.CloseDropDown();
            editorService.DropDownControl(list);
            return list.SelectedItem ?? value;
        }
    }
}

namespace torneTec.PlatformObjects.Common
{
    [Flags]
    public enum SupportedPages { None = 0, Configure = 1, Calibrate = 2, Measure = 4 }

    /// <summary>The wizard pages that a platform class offers to the host.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class WizardPagesAttribute : Attribute
    {
        public WizardPagesAttribute(SupportedPages pages) { Pages = pages; }
        public SupportedPages Pages { get; }
    }

    /// <summary>Whether the host configures the platform on its own.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ConfigureAttribute : Attribute
    {
        public ConfigureAttribute(bool configure) { Configure = configure; }
        public bool Configure { get; }
    }
}
