using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace RainbowLibraryCE.Misc
{
    /// <summary>
    /// Represents an application->settings object
    /// </summary>
    public abstract class CAppSettingsBase
    {
        /// <summary>
        /// Upgrades the settings based on the old settings object
        /// </summary>
        public abstract void UpgradeSettings();

        /// <summary>
        /// Version defaults to zero until SetDefaultSettings or deserialization sets it.
        /// </summary>
        private int _intVersion;

        /// <summary>
        /// Retrieves, or sets the version of this instance of settings. This is 
        /// used and managed automatically by the settings classes.
        /// </summary>
        public int Version
        {
            get { return _intVersion; }
            set { _intVersion = value; }
        }

        /// <summary>
        /// Gets called after the class version has been evaluated and an upgrade
        /// has occurred. This lets derived classes set up things like adding new
        /// items to the settings, defaults, etc.
        /// </summary>
        public virtual void SetDefaultSettings()
        {
            // 10000 is the version written by the base defaults; derived classes overriding this
            // decide whether to call the base to keep it.
            Version = 10000;
        }
    }

    /// <summary>
    /// Manages CAppSettings files, handling version issues, and automatic
    /// upgrading from older settings files.
    /// 
    /// The T type must be a CAppSettings-derived class.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class CAppSettingsManager<T>
    {
        /// <summary>
        /// Base Constructor for a settings manager object
        /// </summary>
        public CAppSettingsManager()
        {
        }

        /// <summary>
        /// Constructs a new settings manager object given the supplied
        /// filename
        /// </summary>
        /// <param name="strFileName">The filename of the xml file to open/save. If the file exists,
        /// it will be loaded, otherwise, a new file will be created</param>
        public CAppSettingsManager(string strFileName)
        {
            _strFileName = strFileName;
        }

        private string _strFileName;

        public string FileName
        {
            get { return _strFileName; }
            set { _strFileName = value; }
        }

        /// <summary>
        /// This function will take a settings object, and save it to the default filename
        /// </summary>
        /// <param name="objSettings"></param>
        public void SaveSettings(T objSettings)
        {
            SaveSettings(this._strFileName, objSettings);
        }

        /// <summary>
        /// This function will take a settings object, and save it to the supplied
        /// filename
        /// </summary>
        /// <param name="strFileName"></param>
        /// <param name="objSettings"></param>
        public void SaveSettings(string strFileName, T objSettings)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            // FileMode.Create truncates an existing file, so a failure during serialization can
            // leave a partial or empty settings file.
            Stream writer = File.Open(strFileName, FileMode.Create, FileAccess.Write);
            try
            {
                serializer.Serialize(writer, objSettings);
            }
            finally
            {
                writer.Close();
            }
        }

        /// <summary>
        /// This function will load the settings file of a particular type, and return it as a CAppSettings 
        /// object
        /// </summary>
        public T LoadSettings()
        {
            return LoadSettings(this._strFileName);
        }

        /// <summary>
        /// This function will load the settings file from disk, and return it as a CAppSettings object
        /// </summary>
        /// <param name="strFileName"></param>
        public T LoadSettings(string strFileName)
        {
            // Load does not call UpgradeSettings or compare Version; the caller receives the
            // object exactly as stored.
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            // Throws FileNotFoundException when the file is absent; no file is created here.
            Stream reader = File.Open(strFileName, FileMode.Open, FileAccess.Read);
            try
            {
                XmlReaderSettings xmlSettings = new XmlReaderSettings();
                // Rejects documents containing a DTD, so entity declarations in a settings file cause
                // a load failure instead of being expanded.
                xmlSettings.ProhibitDtd = true;
                XmlReader xmlReader = XmlReader.Create(reader, xmlSettings);
                T objSettings = (T)serializer.Deserialize(xmlReader);
                // The reader is closed before the underlying stream, which is closed even when
                // deserialization throws.
                xmlReader.Close();
                return objSettings;
            }
            finally
            {
                reader.Close();
            }
        }
    }

}
