using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Engine.Scripting2.Typing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ElbeRix.Flow.Designer.Forms
{
   /// <summary>
   /// The user pastes an example JSON response; on OK the form infers its type (objects become
   /// closed records, arrays sequences of the joined element type, null the Null type, an empty
   /// array a sequence of Nothing) and offers it as JsonType. Null and empty arrays are the shapes
   /// the HTTP step editor then flags as incompletely inferred.
   /// </summary>
   public partial class JsonExampleForm : Form
   {
      public JsonExampleForm()
      {
         InitializeComponent();
      }

      /// <summary>
      /// The inferred type; null until the user confirmed a valid example.
      /// </summary>
      public Symbol JsonType { get; private set; }

      private void okButton_Click(object sender, EventArgs e)
      {
         try
         {
            JsonType = InferType(Parse(exampleTextBox.Text)).ToSymbol(UnknownOrigin.Instance);
         }
         catch (JsonException ex)
         {
            MessageBox.Show(this, "The example is not valid JSON: " + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
         }

         DialogResult = DialogResult.OK;
         Close();
      }

      /// <summary>
      /// Dates are left as text so a date-looking string is typed as it arrives on the wire.
      /// </summary>
      private static JToken Parse(string json)
      {
         using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
         {
            var token = JToken.ReadFrom(reader);
            // Anything after the first value (other than whitespace/comments) is an error.
            while (reader.Read())
            {
               if (reader.TokenType != JsonToken.Comment)
                  throw new JsonReaderException("Unexpected content after the JSON value.");
            }
            return token;
         }
      }

      private static Tau InferType(JToken token)
      {
         switch (token.Type)
         {
            case JTokenType.Object:
               return Tau.ClosedRecord(((JObject)token).Properties().Select(p => (p.Name, InferType(p.Value))).ToArray());
            case JTokenType.Array:
               var elements = ((JArray)token).Select(InferType).ToList();
               // Elements with no common type (e.g. text and numbers mixed) give a sequence of Any.
               return Tau.Sequence(elements.Count == 0 ? Tau.Nothing : Tau.Join(elements, false).Otherwise(Tau.Any));
            case JTokenType.Integer:
            case JTokenType.Float:
               return Tau.Number;
            case JTokenType.Boolean:
               return Tau.Boolean;
            case JTokenType.Null:
            case JTokenType.Undefined:
               return Tau.Null;
            default:
               return Tau.Text;
         }
      }
   }
}
