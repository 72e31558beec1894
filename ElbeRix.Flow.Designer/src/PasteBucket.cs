/*
 * Serializable class with a single settable XML string property.
 */
namespace ElbeRix.Flow.Designer {
    [System.SerializableAttribute()]
    public class PasteBucket {
        
        public string XmlData {
            get;
            set;
        }
    }
}
