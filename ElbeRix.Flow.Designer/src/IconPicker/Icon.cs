/*
 * Immutable icon description that pairs a display name, code name, tags and NgOnly flag with a
 * payload of any type. WithData copies the four descriptive values onto a new payload, possibly of
 * another type.
 */
using System.Collections.Generic;

namespace ElbeRix.Flow.Designer.IconPicker;

public class Icon<TData>
{
    public Icon(string displayName, IconCodeName codeName, IReadOnlyCollection<string> tags, bool ngOnly, TData data)
    {
        DisplayName = displayName;
        CodeName = codeName;
        Tags = tags;
        NgOnly = ngOnly;
        Data = data;
    }

    public Icon<TNewData> WithData<TNewData>(TNewData data)
        => new Icon<TNewData>(DisplayName, CodeName, Tags, NgOnly, data);

    public string DisplayName { get; }
    public IconCodeName CodeName { get; }
    public IReadOnlyCollection<string> Tags { get; }
    public bool NgOnly { get; }
    public TData Data { get; }
    /// <summary>
    /// String form is the display name alone, without code name or tags.
    /// </summary>
    public override string ToString() => DisplayName;
}
