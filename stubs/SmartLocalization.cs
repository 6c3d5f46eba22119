// Stand-in for SmartLocalization: the languages that ship as resources (one file a language in
// Resources/SmartLocalizationLanguage), their texts, change events, and LocalizedText.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;

namespace SmartLocalization
{
    public class SmartCultureInfo
    {
        public string languageCode;
        public string nativeName;
    }

    public class SmartCultureInfoCollection
    {
        public List<SmartCultureInfo> cultureInfos = new List<SmartCultureInfo>();
    }

    public delegate void ChangeLanguageEventHandler(LanguageManager languageManager);

    public class LanguageManager
    {
        static LanguageManager s_instance;
        readonly Dictionary<string, string> m_texts = new Dictionary<string, string>();

        public static LanguageManager Instance => s_instance ?? (s_instance = new LanguageManager());
        public static bool HasInstance => s_instance != null;
        public static string DefaultLanguage { get; set; } = "en";

        public event ChangeLanguageEventHandler OnChangeLanguage;
        public SmartCultureInfo CurrentlyLoadedCulture { get; private set; }

        /// <summary>
        /// Language files are read here with XmlDocument from a folder on disk beside the program,
        /// whereas SmartLocalization loads them through Unity's Resources.Load as text assets.
        /// </summary>
        static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources", "SmartLocalizationLanguage");

        static XmlDocument Load(string file)
        {
            var doc = new XmlDocument();
            doc.Load(file);
            return doc;
        }

        public static SmartCultureInfoCollection GetAvailableLanguageCultures()
        {
            var collection = new SmartCultureInfoCollection();
            foreach (var file in Directory.GetFiles(Folder, "Language.*.xml").OrderBy(f => f))
            {
                var root = Load(file).DocumentElement;
                collection.cultureInfos.Add(new SmartCultureInfo { languageCode = root.GetAttribute("code"), nativeName = root.GetAttribute("nativeName") });
            }
            return collection;
        }

        public void ChangeLanguage(string languageCode)
        {
            var cultures = GetAvailableLanguageCultures().cultureInfos;
            var culture = cultures.FirstOrDefault(c => c.languageCode == languageCode) ?? cultures.First(c => c.languageCode == DefaultLanguage);
            m_texts.Clear();
            foreach (XmlElement text in Load(Path.Combine(Folder, "Language." + culture.languageCode + ".xml")).DocumentElement.ChildNodes.OfType<XmlElement>())
                m_texts[text.GetAttribute("key")] = text.InnerText;
            CurrentlyLoadedCulture = culture;
            OnChangeLanguage?.Invoke(this);
        }

        public string GetTextValue(string key) => m_texts.TryGetValue(key, out var text) ? text : null;
    }
}

namespace SmartLocalization.Editor
{
    /// <summary>Sets its object's Text to the text of its key, again on each change of language.</summary>
    public class LocalizedText : MonoBehaviour
    {
        public string localizedKey = "";

        public void SetLocalizedKey(string key)
        {
            localizedKey = key;
            GetComponent<UnityEngine.UI.Text>().text = key == "" ? "" : LanguageManager.Instance.GetTextValue(key);
        }

        void Awake()
        {
            LanguageManager.Instance.OnChangeLanguage += OnChangeLanguage;
            SetLocalizedKey(localizedKey);
        }

        void OnChangeLanguage(LanguageManager languageManager) => SetLocalizedKey(localizedKey);

        void OnDestroy()
        {
            if (LanguageManager.HasInstance)
                LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
        }
    }
}
