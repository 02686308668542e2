using System.Collections.Generic;

namespace ZalvoLio.ArcGIS.Models
{
    /// <summary>
    /// A named node of the sample tree; its items are child nodes or samples.
    /// </summary>
    public class SearchableTreeNode
    {
        public SearchableTreeNode(string name, IEnumerable<object> items)
        {
            Name = name;
            Items = new List<object>(items);
        }

        public string Name { get; }

        public List<object> Items { get; }
    }
}
