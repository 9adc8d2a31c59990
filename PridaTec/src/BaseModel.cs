/*
 * Base for model classes that raise PropertyChanged: setters call OnPropertyChanged with a
 * property name, and in DEBUG builds VerifyPropertyName can check that name against the object's
 * real properties.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

namespace PridaTec
{
    public class BaseModel : INotifyPropertyChanged
    {
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public void VerifyPropertyName(string propertyName)
        {
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                string msg = "Invalid property name: " + propertyName;

                // ThrowOnInvalidPropertyName is false unless a subclass overrides it, so by
                // default an unknown name is found but not reported.
                if (this.ThrowOnInvalidPropertyName)
                    throw new Exception(msg);
            }
        }

        protected virtual bool ThrowOnInvalidPropertyName { get; private set; }
        
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local so that the null check and the call use the same
            // delegate, even if a listener unsubscribes in between.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }
    }
}
