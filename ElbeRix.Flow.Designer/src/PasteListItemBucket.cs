/*
 * Serializable pair of untyped objects, a list item and a supplement item, both freely settable.
 */
using System;

namespace ElbeRix.Flow.Designer {
    [System.SerializableAttribute()]
    public class PasteListItemBucket {
        
        public object ListItem {
            get;
            set;
        }
        
        public object SupplementItem {
            get;
            set;
        }
    }
}
