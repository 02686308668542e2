// Stand-in for Prism.Mvvm: BindableBase, and ViewModelLocator, which gives a view its view model
// (Views.XPage -> ViewModels.XPageViewModel) when AutowireViewModel is set.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public static class ViewModelLocator
    {
        public static readonly BindableProperty AutowireViewModelProperty =
            BindableProperty.CreateAttached("AutowireViewModel", typeof(bool), typeof(ViewModelLocator), false, propertyChanged: OnAutowireViewModelChanged);

        /// <summary>Creates a view model of the given type for a view; the application sets it.</summary>
        public static Func<object, Type, object> ViewModelFactory { get; set; } = (view, type) => Activator.CreateInstance(type);

        public static bool GetAutowireViewModel(BindableObject bindable) => (bool)bindable.GetValue(AutowireViewModelProperty);

        public static void SetAutowireViewModel(BindableObject bindable, bool value) => bindable.SetValue(AutowireViewModelProperty, value);

        static void OnAutowireViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bool)newValue)
                return;
            var viewType = bindable.GetType();
            // Unlike Prism, which appends only "Model" when the view's name already ends in
            // "View", this stub always appends "ViewModel", so a view named XView looks for
            // XViewViewModel.
            var name = viewType.FullName.Replace(".Views.", ".ViewModels.") + "ViewModel";
            var viewModelType = viewType.Assembly.GetType(name);
            if (viewModelType != null)
                bindable.BindingContext = ViewModelFactory(bindable, viewModelType);
        }
    }
}
