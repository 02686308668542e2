/*
 * Code-behind for a compiled XAML content view whose layout comes from its markup.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalvoLio.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NormalDelivery : ContentView
    {
        public NormalDelivery()
        {
            // Must run first so the controls declared in the markup exist.
            InitializeComponent();
        }

        void Button_Clicked(System.Object sender, System.EventArgs e)
        {
        }
    }
}
