/*
 * A Freezable that holds any object in its Data dependency property. Placed in XAML resources, it
 * lets elements outside the visual tree bind to Data.
 */
using System.Windows;

namespace Presentation.WPF
{
    public class BindingProxy : Freezable
    {
        #region Overrides of Freezable

        /// <summary>
        /// Freezable needs this factory to clone; it returns an empty proxy.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        } 

        #endregion

        #region Data
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy), new UIPropertyMetadata(null));
        
        public object Data
        {
            get => GetValue(DataProperty);
            set => SetValue(DataProperty, value);
        } 
        #endregion
    }
}
