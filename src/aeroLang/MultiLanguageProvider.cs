/*
 * Keeps the text table of the current language as a lazily created singleton that starts in de-DE.
 * SetCurLangName replaces the whole table and then notifies the listeners, which are held by weak
 * references. GetValue looks a key up and returns a default, or the key itself, when there is no
 * text.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace aeroLang
{
    public class MultiLanguageProvider
    {
        #region DATA

        private readonly List<WeakReference> listeners = new List<WeakReference>();
        private static MultiLanguageProvider Singleton;
        private Dictionary<string, string> texts = new Dictionary<string, string>();
        private string curLangName = "";

        #endregion

        #region PROPERTIES

        public static MultiLanguageProvider Instance
        {
            get
            {
                if (Singleton == null)
                    Singleton = new MultiLanguageProvider();

                return Singleton;
            }
        }

        #endregion

        #region CTORS / DTORS

        private MultiLanguageProvider()
        {
            SetCurLangName("de-DE");
        }

        #endregion

        #region METHODS

        public string GetCurLangName()
        {
            return curLangName;
        }

        //! Loads the texts of the language (file Lang_<code>.txt beside the program,
        //! lines "key<TAB>text") and informs every listener.
        public void SetCurLangName(string langName)
        {
            Dictionary<string, string> newTexts = new Dictionary<string, string>();
            string filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Lang_" + langName + ".txt");
            if (File.Exists(filePath))
            {
                foreach (string line in File.ReadAllLines(filePath))
                {
                    string[] tokens = line.Split('\t');
                    // Lines without exactly one tab are skipped, and a key that appears twice
                    // keeps its later text.
                    if (tokens.Length == 2)
                        newTexts[tokens[0]] = tokens[1];
                }
            }
            // A missing file leaves an empty table, so every GetValue then returns its default.
            texts = newTexts;
            curLangName = langName;
            EmitCultureChanged();
        }

        public string GetValue(string key)
        {
            // With no text for the key, the key itself is returned; for example,
            // GetValue("NoSuchKey") gives "NoSuchKey".
            return GetValue(key, key);
        }

        public string GetValue(string key, string defaultValue)
        {
            string value;
            if (key != null && texts.TryGetValue(key, out value))
                return value;

            return defaultValue;
        }

        private void EmitCultureChanged()
        {
            // Iterating over a copy lets dead references be removed from the list inside the loop.
            // A listener added during a notification is first called on the next change.
            WeakReference[] weakListeners = listeners.ToArray();

            for (int i = 0; i < weakListeners.Length; i++)
            {
                WeakReference weakListener = weakListeners[i];
                IEventListener listener = (IEventListener)weakListener.Target;

                if (listener == null)
                {
                    listeners.Remove(weakListener);
                    continue;
                }

                listener.InformCultureChanged();
            }
        }

        //! We use weak references, so as not to prevent listeners from being GC'd
        public void AddListener(IEventListener listener)
        {
            // The second argument asks the weak reference to keep tracking the listener through
            // finalization.
            WeakReference weakListener = new WeakReference(listener, true);
            listeners.Add(weakListener);
        }

        #endregion
    }
}
