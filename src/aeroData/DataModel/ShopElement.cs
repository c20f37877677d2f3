/*
 * Holds one node of a shop tree for data binding: a name, type, icon and image paths, a colour
 * string, a parent link and an observable list of child nodes. Each setter raises PropertyChanged
 * with its property name. InitElementLanguageTexts builds a language list from a tab-and-newline
 * string, and UpdateElementInfoText picks the entry for the current language, with fallbacks.
 * Every instance registers itself with MultiLanguageProvider in its constructor, and
 * InformCultureChanged re-reads the language and the info text.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;

using aeroLang;
using AeroApp.Localization;


namespace aeroData.DataModel
{
    /// <summary>
    /// Represents information about a <see cref="ShopElement"/>
    /// </summary>
    public class ShopElement : INotifyPropertyChanged, IEventListener
    {
        
        #region DATA

        /// <summary>
        /// Exposed read-only through SubElements. The readonly field keeps the same collection
        /// instance, so bindings to it stay attached. SubElementList, FindSubElementList and
        /// SubElementCountText all read from it.
        /// </summary>
        protected readonly ObservableCollection<ShopElement> subElements = new ObservableCollection<ShopElement>();

        protected string elementName = string.Empty;
        protected string elementType = string.Empty;
        protected string elementIconPath = string.Empty;
        protected string elementImagePath = string.Empty;
        protected string elementForeground = "#000000";
        protected string elementInfoText = string.Empty;
        protected ShopElement parentElement;
        /// <summary>
        /// Starts as "de-DE" and changes only through the Language setter, which UpdateLanguage
        /// calls. UpdateElementInfoText does not read this field; it asks MultiLanguageProvider
        /// directly.
        /// </summary>
        protected string language = "de-DE";

        /// <summary>
        /// Null until InitElementLanguageTexts runs; while it is null, UpdateElementInfoText leaves
        /// ElementInfoText unchanged.
        /// </summary>
        private List<LanguageSetting> elementInfoList;

        // Word-File
        private bool isFindAESTrafficFile = false;

        // Manual-PDF
        private bool isFindManualFile = false;

        // new Info for ElementElements like AES-Dates
        private string elementNewInfo = "";
        // new Info ToolTip for ElementElements like AES-Dates
        private string elementNewInfoToolTip = "";

        #endregion

        // helper member to fire the event in a thread safe way
        [NonSerialized]
        private PropertyChangedEventHandler propertyChanged;

        #region METHODS

        /// <summary>
        /// Replaces the language list from lines separated by '\n', each holding a language code
        /// and its text separated by one tab. A line with no tab, or with more than one, does not
        /// split into exactly two tokens and is skipped, so "de-DE\tA\nbad\nen-EN\tB" yields two
        /// entries. elements must not be null.
        /// </summary>
        public void InitElementLanguageTexts(string elements)
        {
            // "de-DE	Simulatoranwendungen\nen-EN	Simulation Apps";
            // String to List
            elementInfoList = new List<LanguageSetting>();

            string[] sList = elements.Split('\n');

            foreach (string s in sList)
            {
                string[] subSTokens = s.Split('\t');

                if (subSTokens.Length == 2)
                {
                    LanguageSetting element = new LanguageSetting();
                    element.LanguageCode = subSTokens[0];
                    element.Value = subSTokens[1];
                    elementInfoList.Add(element);
                }
            }

            UpdateElementInfoText();
        }

        #endregion

        #region PROPERTIES

        public bool IsFindAESTrafficFile
        {
            get { return isFindAESTrafficFile; }
            set
            {
                isFindAESTrafficFile = value;
                OnPropertyChanged("IsFindAESTrafficFile");
            }
        }
        public string AESTrafficFileVisibility
        {
            get
            {
                if (IsFindAESTrafficFile) return "Visible";

                return "";
            }
        }
        public int AESTrafficButHeight
        {
            get
            {
                if (IsFindAESTrafficFile) return 84;

                return 0;
            }
        }

        public bool IsFindManualFile
        {
            get { return isFindManualFile; }
            set
            {
                isFindManualFile = value;
                OnPropertyChanged("IsFindManualFile");
            }
        }

        public string ElementNewInfo
        {
            get
            {
                return elementNewInfo;
            }
            set
            {
                elementNewInfo = value;
                OnPropertyChanged("ElementNewInfo");
            }
        }

        public string ElementNewInfoToolTip
        {
            get
            {
                return elementNewInfoToolTip;
            }
            set
            {
                elementNewInfoToolTip = value;
                OnPropertyChanged("ElementNewInfoToolTip");
            }
        }

        /// <summary>
        /// Copies the provider's current language name into Language, which raises a notification
        /// for Language.
        /// </summary>
        public void UpdateLanguage()
        {
            Language = MultiLanguageProvider.Instance.GetCurLangName();
        }

        /// <summary>
        /// Walks the whole list. An entry matching the current language sets curText; otherwise an
        /// en-EN entry sets enlang and a de-DE entry sets delang. A later entry with the same code
        /// overwrites an earlier one. The first non-empty of curText, enlang and delang becomes
        /// ElementInfoText, or the empty string if all three are empty. Example: entries de-DE→A
        /// and en-EN→B give B when the current language is fr-FR, and A when it is de-DE.
        /// </summary>
        public void UpdateElementInfoText()
        {
            string curlang = MultiLanguageProvider.Instance.GetCurLangName();

            string enlang = "";
            string delang = "";
            string curText = "";

            if (elementInfoList != null)
            {
                foreach (LanguageSetting element in elementInfoList)
                {
                    if (element == null)
                        continue;

                    if (element.LanguageCode == curlang) 
                        curText = element.Value;

                    else if (element.LanguageCode == "en-EN")
                        enlang = element.Value;

                    else if (element.LanguageCode == "de-DE")
                        delang = element.Value;

                }

                // Fallback
                if (curText != "")
                {
                    ElementInfoText = curText;
                }
                else if (enlang != "")
                {
                    ElementInfoText = enlang;
                }
                else
                {
                    ElementInfoText = delang;
                }
            }
        }

        /// <summary>
        /// Re-reads the language, rebuilds the info text and raises a notification named
        /// ShopRezent, so bindings to that name read it again. Any exception is caught and dropped,
        /// so a failure part way leaves the element partly updated without reaching the caller.
        /// </summary>
        public virtual void InformCultureChanged()
        {
            try
            {
                UpdateLanguage();
                UpdateElementInfoText();
                OnPropertyChanged("ShopRezent");
                return;
            }
            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// The Synchronized attribute locks on the instance for each add and remove, so concurrent
        /// subscribers cannot lose each other's changes to the shared delegate.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { propertyChanged += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { propertyChanged -= value; }
        }

        public ObservableCollection<ShopElement> SubElements
        {
            get { return subElements; }
        }

        public string ElementName 
        {
            get { return elementName; }
            set 
            {
                 elementName = value;
                 OnPropertyChanged("ElementName");
            }
        }

        public string ElementType
        {
            get { return elementType; }
            set
            {
                elementType = value;
                OnPropertyChanged("ElementType");
            }
        }

        public string ElementForeground
        {
            get { return elementForeground; }
            set
            {
                elementForeground = value;
                OnPropertyChanged("ElementForeground");
            }
        }

        public string ElementInfoText
        {
            get { return elementInfoText; }
            set
            {
                elementInfoText = value;
                OnPropertyChanged("ElementInfoText");
            }
        }

        public string ElementIconPath
        {
            get { return elementIconPath; }
            set
            {
                elementIconPath = value;
                OnPropertyChanged("ElementIconPath");
            }
        }

        public string ElementImagePath
        {
            get { return elementImagePath; }
            set
            {
                elementImagePath = value;
                OnPropertyChanged("ElementImagePath");
            }
        }

        public ShopElement ParentElement
        {
            get { return parentElement; }
            set
            {
                parentElement = value;
                OnPropertyChanged("ParentElement");
            }
        }

        public string Language
        {
            get { return language; }
            set
            {
                language = value;
                OnPropertyChanged("Language");
            }
        }

        /// <summary>
        /// Lists child names in collection order, each followed by a newline; an element with no
        /// children gives an empty string.
        /// </summary>
        public string SubElementList
        {
            get 
            {
                string list = "";

                foreach (ShopElement sElem in subElements)
                {
                    list += sElem.ElementName + "\n";
                }

                return list;
            }
        }

        public bool FindSubElementList
        {
            get 
            {
                if(subElements.Count>0) return true;

                return false;
            }
        }

        /// <summary>
        /// Uses the singular text key only for exactly one child; zero and two or more use the
        /// other key. The result is the count, a space and the looked-up text, so three children
        /// give "3 " followed by the plural text.
        /// </summary>
        public string SubElementCountText
        {
            get
            {
                string countText = "";

                if (subElements.Count == 1)
                    countText = MultiLanguageProvider.Instance.GetValue("MenuItemSearch_1_Text", "");
                else
                    countText = MultiLanguageProvider.Instance.GetValue("MenuItemSearch_others_Text", "");

                return subElements.Count.ToString() + " " + countText;
            }
        }

        #endregion

        #region CTORS / DTORS

        /// <summary>
        /// Chains to the two-argument constructor with a null name and parent, so the name here is
        /// null rather than empty.
        /// </summary>
        public ShopElement() : this(null, null)
        {
        }

        public ShopElement(string name) : this(name, null)
        {
        }

        /// <summary>
        /// Sets the fields directly, so construction raises no notifications. Then it registers the
        /// instance with MultiLanguageProvider; subclass instances register the same way.
        /// </summary>
        public ShopElement(string name, ShopElement parent)
        {
            elementName = name;
            parentElement = parent;

            MultiLanguageProvider.Instance.AddListener(this);
        }

        #endregion

        #region OVERRIDES

        public override string ToString()
        {
            return elementType + " :: " + elementName;            
        }

        /// <summary>
        /// Copies the delegate into a local first. Delegates are immutable, so a handler removed on
        /// another thread after the null check cannot make the local null before the call.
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
