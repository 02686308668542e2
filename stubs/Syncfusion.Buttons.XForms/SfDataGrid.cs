// Stand-in for Syncfusion.SfDataGrid.XForms.SfDataGrid: a grid of ItemsSource's rows, one column per
// public property of the rows.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfDataGrid.XForms
{
    public class SfDataGrid : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfDataGrid));

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>The columns, made from the first row's public properties.</summary>
        public IList<string> Columns
        {
            get
            {
                var first = ItemsSource?.Cast<object>().FirstOrDefault(row => row != null);
                return first == null ? new List<string>() : first.GetType().GetProperties().Select(p => p.Name).ToList();
            }
        }

        /// <summary>Each row's cell values, in column order.</summary>
        public IEnumerable<IList<object>> Rows
        {
            get
            {
                var columns = Columns;
                foreach (var row in ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>())
                    yield return columns.Select(c => row?.GetType().GetProperty(c)?.GetValue(row)).ToList();
            }
        }
    }
}
