using System;
using System.Globalization;
using System.Windows.Data;

namespace AN.InstrumentManager.UI.Helpers
{
    /// <summary>
    /// Provides a converter to invoke a method without parameters, which returns a value to bind to a property.  
    /// To use, on the element, set Binding.Converter to a resource instance of this class
    /// and Binding.ConverterParameter to the name of the method.
    /// </summary>
    public class MethodToValueConverter : IValueConverter
    {
        /// <summary>
        /// The value gets a new reflection lookup on every call. Only public instance methods with
        /// no parameters are found, and for an overloaded name the one with no parameters is
        /// picked.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string path = parameter as string;
            if ((null == value) || (null == path))
            {
                return null;
            }
            var mInfo = value.GetType().GetMethod(path, new Type[] { });
            if (mInfo != null)
            {
                // Exceptions thrown by the invoked method arrive wrapped in
                // TargetInvocationException.
                return mInfo.Invoke(value, new object[] { });
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter is one way only, so it must not be used on two-way bindings.
            throw new NotSupportedException(GetType().Name + " can only be used for one way conversion.");
        }
    }
}
