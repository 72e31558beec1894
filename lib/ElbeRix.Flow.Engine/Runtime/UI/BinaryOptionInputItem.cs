namespace ElbeRix.Flow.Engine.Runtime.UI
{
    /// <summary>
    /// A choice between two options in a user step; Value is the chosen option's value.
    /// </summary>
    public class BinaryOptionInputItem
    {
        public string Option1Text { get; set; }

        public string Option2Text { get; set; }

        public string Option1Value { get; set; }

        public string Option2Value { get; set; }

        public string Value { get; set; }

        public bool RefuseNegativeAnswer { get; set; }
    }
}
