using System;
using System.Collections.Generic;

namespace OSGeo.Map.BulkCopyManager
{
    /// <summary>
    /// A copy to set up when the dialog opens: source and target feature source names and the classes to tick.
    /// </summary>
    public class BulkCopyConfiguration
    {
        public string FromFeatureSource { get; set; }
        public string ToFeatureSource { get; set; }
        public IEnumerable<BulkCopyItem> Items { get; set; }
    }

    public class BulkCopyItem
    {
        public string Schema { get; set; }
        public IEnumerable<string> Classes { get; set; }
    }
}
