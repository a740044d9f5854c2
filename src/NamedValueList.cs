/*
 * Adds a Clone that fills a new list through the inherited CopyTo.
 */
using S3;
namespace BrivaTia {
    public class NamedValueList : ItemCollection<NamedValue> {
        public NamedValueList Clone() {
            var copy = new NamedValueList();
            this.CopyTo(copy);
            return copy;
        }
    }
}
