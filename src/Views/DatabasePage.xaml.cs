/*
 * Code-behind that passes each picked TablePicker item, when it is a string pair, to the bound
 * view model's ChangeOptionCommand.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZalvoLio.ViewModels;

namespace ZalvoLio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DatabasePage : ContentPage
    {
        public DatabasePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The chosen table's rows are shown through the view model's ChangeOptionCommand.
        /// </summary>
        private void TablePicker_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // A cleared selection leaves SelectedItem null, which the type pattern rejects, so the
            // command never runs with null.
            if (TablePicker.SelectedItem is KeyValuePair<string, string> table)
            {
                ((DatabasePageViewModel)BindingContext).ChangeOptionCommand.Execute(table);
            }
        }
    }
}
