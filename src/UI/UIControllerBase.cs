/*
 * Base for view models. It raises PropertyChanged for one or more property names and holds an
 * error message whose visibility is derived from that text.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace Syteto.SqlScriptor.UI
{
    public class UIControllerBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChange(string propertyName)
        {
            // The handler is copied to a local so an unsubscribe between the null check and the
            // call cannot leave it null.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                // Names are split on commas with no trimming, so "A,B" raises two events, and a
                // space after a comma stays in the name.
                string[] ps = propertyName.Split(',');
                foreach (var s in ps)
                {
                    handler(this, new PropertyChangedEventArgs(s));
                }
            }
        }

        private string errorMessage = null;
        public string ErrorMessageText 
        { 
            get
            {
                return this.errorMessage;
            }
            set
            {
                this.errorMessage = value;
                NotifyPropertyChange("ErrorMessageText");
                // Visibility is computed from errorMessage, so it is raised along with the text.
                NotifyPropertyChange("ErrorMessageVisibility");
            }
        }

        public Visibility ErrorMessageVisibility
        {
            get
            {
                if (!string.IsNullOrEmpty(this.errorMessage))
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }
    }
}
