// Stand-in for the Gigabyte.MultiLanguage library: it reads the hosting program's Language from HostSettings.ini
// (see HostSettings.cs), eng where it is missing, and the texts of a language from a language file in the program's
// folder, laid out as <AnyRoot><LanguageCode><MessageType><TextNode>text</TextNode>...
using System;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Xml;

namespace Gigabyte.MultiLanguage
{
    public enum MessageType
    {
        Text
    }

    public class MultiLanguageChangedEventArgs : EventArgs
    {
    }

    public class MultiLanguagePath : IDisposable
    {
        private readonly HostSettings m_hostSettings = new HostSettings();

        public event EventHandler<MultiLanguageChangedEventArgs> MultiLanguageChanged;

        public MultiLanguagePath()
        {
            this.m_hostSettings.ValueChanged += this.HandleHostSettingChanged;
        }

        public void GetLanguage(out string language)
        {
            language = this.m_hostSettings.GetValue("Language", "eng");
        }

        public void Dispose()
        {
            this.m_hostSettings.Dispose();
        }

        private void HandleHostSettingChanged(string key)
        {
            if (key.Equals("Language", StringComparison.OrdinalIgnoreCase) && this.MultiLanguageChanged != null)
            {
                this.MultiLanguageChanged(this, new MultiLanguageChangedEventArgs());
            }
        }
    }

    public class MultiLanguageResource
    {
        private const string DefaultLanguage = "eng";

        private readonly FrameworkElement m_owner;
        private readonly string m_xmlDataProviderKey;
        private readonly string m_fileName;

        public MultiLanguageResource(FrameworkElement owner, string xmlDataProviderKey, string fileName)
        {
            this.m_owner = owner;
            this.m_xmlDataProviderKey = xmlDataProviderKey;
            this.m_fileName = fileName;
        }

        /// <summary>
        ///  Points the owner's XmlDataProvider at the language's part of the file, or at the eng part where the
        ///  file has none for that language and bFallbackToDefault is true.
        /// </summary>
        public void LoadResource(string language, bool bFallbackToDefault)
        {
            XmlDocument languageDocument = new XmlDocument();
            languageDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, this.m_fileName));
            string languageXPath = "/*/" + language;
            if (languageDocument.SelectSingleNode(languageXPath) == null && bFallbackToDefault == true)
            {
                languageXPath = "/*/" + DefaultLanguage;
            }

            XmlDataProvider provider = (XmlDataProvider)this.m_owner.FindResource(this.m_xmlDataProviderKey);
            using (provider.DeferRefresh())
            {
                provider.Document = languageDocument;
                provider.XPath = languageXPath;
            }
        }

        /// <summary>
        ///  Gives the node's text in the language that the owner's XmlDataProvider holds, empty where there is none.
        /// </summary>
        public void GetString(MessageType messageType, string textNodeName, out string text)
        {
            XmlDataProvider provider = (XmlDataProvider)this.m_owner.FindResource(this.m_xmlDataProviderKey);
            XmlNode textNode = null;
            if (provider.Document != null)
            {
                textNode = provider.Document.SelectSingleNode(string.Format("{0}/{1}/{2}", provider.XPath, messageType, textNodeName));
            }
            text = (textNode == null) ? string.Empty : textNode.InnerText;
        }
    }
}
