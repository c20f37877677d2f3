/*
 * Holds a user's name, mail and password as bindable strings; each setter stores the value and
 * raises PropertyChanged with the property's name. Handlers live in a private delegate whose add
 * and remove accessors are synchronized on the instance.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Runtime.CompilerServices;

using aeroLang;
using UserList_T = System.Collections.Generic.List<aeroData.DataModel.ShopElement>;

namespace aeroData.DataModel
{
    /// <summary>
    /// Represents the <see cref="ShopUser"/> info
    /// </summary>
    public class ShopUser : INotifyPropertyChanged
    {
        // helper member to fire the event in a thread safe way
        [NonSerialized]
        private PropertyChangedEventHandler propertyChanged;

        #region PROPERTIES

        public event PropertyChangedEventHandler PropertyChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { propertyChanged += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { propertyChanged -= value; }
        }

        public string UserName
        {
            get { return userName; }
            set
            {
                userName = value;
                OnPropertyChanged("UserName");
            }
        }

        public string UserMail
        {
            get { return userMail; }
            set
            {
                userMail = value;
                OnPropertyChanged("UserMail");
            }
        }

        public string UserPassword
        {
            get { return userPassword; }
            set
            {
                userPassword = value;
                OnPropertyChanged("UserPassword");
            }
        }

        #endregion

        #region MEMBER VARIABLES

        /// <summary>
        /// These start empty rather than null, so bindings read an empty string before any setter
        /// runs.
        /// </summary>
        protected string userName = "";
        protected string userMail = "";
        protected string userPassword = "";

        #endregion

        #region METHODS

        /// <summary>
        /// Reads the delegate into a local before the null check, so a concurrent unsubscribe
        /// cannot leave a null between the check and the call.
        /// </summary>
        protected virtual void OnPropertyChanged(string propName)
        {
            PropertyChangedEventHandler handler = propertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propName));
        }

        #endregion
    }
}
