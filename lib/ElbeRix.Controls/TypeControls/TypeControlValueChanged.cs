namespace ElbeRix.Controls.TypeControls
{
    /// <summary>
    /// Tells a type control's owner the new value; isScript is true when the value is a script
    /// text rather than a plain value.
    /// </summary>
    public delegate void TypeControlValueChanged(object value, bool isScript);
}
