using Newtonsoft.Json;

namespace ElbeRix.Flow.Communication.DC.Administration
{

    public static partial class SharedCustomPropertyExtensions
    {
        /// <summary>
        /// The user's table rows held in Value, written as for the property itself; none when
        /// Value is empty.
        /// </summary>
        public static string[][] ValueAs2DStrings(this SharedCustomUserProperty property)
        {
            if (string.IsNullOrEmpty(property?.Value))
                return new string[0][];
            return JsonConvert.DeserializeObject<string[][]>(property.Value) ?? new string[0][];
        }

        public static void SetValueFrom2DStrings(this SharedCustomUserProperty property, string[][] rows)
        {
            property.Value = rows == null ? null : JsonConvert.SerializeObject(rows);
        }
    }
}
