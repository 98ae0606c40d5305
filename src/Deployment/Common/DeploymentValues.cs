using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace TrackIt.Deployment.Common
{
    /// <summary>
    /// The values that a system was deployed with, kept as appSettings in the system root's
    /// DeploymentValues.config and in each component's config.
    /// </summary>
    public class DeploymentValues
    {
        private const string DatabaseTypeKey = "DatabaseType";
        private const string LanguageNameKey = "LanguageName";
        private const string DatabaseServerNameKey = "DatabaseServerName";
        private const string DatabaseNameKey = "DatabaseName";
        private const string ShareNameKey = "ShareName";
        private const string ServerInstanceGuidKey = "ServerInstanceGuid";
        private const string ServerHostNameKey = "ServerHostName";
        private const string EnvironmentSuffixKey = "EnvironmentSuffix";
        private const string DomainAdminUserNameKey = "DomainAdminUserName";
        private const string DomainAdminEncryptedPasswordKey = "DomainAdminEncryptedPassword";
        private const string WebServerNameKey = "WebServerName";
        private const string WebUrlKey = "WebUrl";
        private const string AnonymousWebUserNameKey = "AnonymousWebUserName";
        private const string LegacyServerRootKey = "LegacyServerRoot";
        private const string DirectoryImporterUserNameKey = "DirectoryImporterUserName";
        private const string DirectoryImporterEncryptedPasswordKey = "DirectoryImporterEncryptedPassword";
        private const string AppSettingsElementName = "appSettings";
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        private DeploymentValues(DirectoryInfo systemRoot)
        {
            SystemRoot = systemRoot;
            DeploymentCatalogPackageFile = new FileInfo(Path.Combine(systemRoot.FullName, DeploymentConstants.DeploymentCatalogFileName));
        }

        /// <summary>
        /// Gets the system root.
        /// </summary>
        public DirectoryInfo SystemRoot { get; private set; }

        /// <summary>
        /// Gets or sets the catalog package to deploy from. It is not stored.
        /// </summary>
        public FileInfo DeploymentCatalogPackageFile { get; set; }

        /// <summary>
        /// Gets or sets the kind of database server. SQLServer unless stored otherwise.
        /// </summary>
        public TargetDBMS DatabaseType
        {
            get { return string.IsNullOrEmpty(GetValue(DatabaseTypeKey)) ? TargetDBMS.SQLServer : (TargetDBMS)Enum.Parse(typeof(TargetDBMS), GetValue(DatabaseTypeKey)); }
            set { SetValue(DatabaseTypeKey, value.ToString()); }
        }

        /// <summary>
        /// Gets or sets the root URL of the web site.
        /// </summary>
        public Uri WebUrl
        {
            get { return string.IsNullOrEmpty(GetValue(WebUrlKey)) ? null : new Uri(GetValue(WebUrlKey)); }
            set { SetValue(WebUrlKey, value.ToString()); }
        }

        /// <summary>
        /// Gets or sets the legacy server folder.
        /// </summary>
        public DirectoryInfo LegacyServerRoot
        {
            get { return string.IsNullOrEmpty(GetValue(LegacyServerRootKey)) ? null : new DirectoryInfo(GetValue(LegacyServerRootKey)); }
            set { SetValue(LegacyServerRootKey, value.FullName); }
        }

        /// <summary>
        /// Gets or sets the system language.
        /// </summary>
        public string LanguageName
        {
            get { return GetValue(LanguageNameKey); }
            set { SetValue(LanguageNameKey, value); }
        }

        /// <summary>
        /// Gets or sets the name of the database server.
        /// </summary>
        public string DatabaseServerName
        {
            get { return GetValue(DatabaseServerNameKey); }
            set { SetValue(DatabaseServerNameKey, value); }
        }

        /// <summary>
        /// Gets or sets the name of the database without the environment suffix.
        /// </summary>
        public string DatabaseName
        {
            get { return GetValue(DatabaseNameKey); }
            set { SetValue(DatabaseNameKey, value); }
        }

        /// <summary>
        /// Gets or sets the name of the share.
        /// </summary>
        public string ShareName
        {
            get { return GetValue(ShareNameKey); }
            set { SetValue(ShareNameKey, value); }
        }

        /// <summary>
        /// Gets or sets the server instance GUID.
        /// </summary>
        public string ServerInstanceGuid
        {
            get { return GetValue(ServerInstanceGuidKey); }
            set { SetValue(ServerInstanceGuidKey, value); }
        }

        /// <summary>
        /// Gets or sets the name of the server host.
        /// </summary>
        public string ServerHostName
        {
            get { return GetValue(ServerHostNameKey); }
            set { SetValue(ServerHostNameKey, value); }
        }

        /// <summary>
        /// Gets or sets the environment suffix of the database name.
        /// </summary>
        public string EnvironmentSuffix
        {
            get { return GetValue(EnvironmentSuffixKey); }
            set { SetValue(EnvironmentSuffixKey, value); }
        }

        /// <summary>
        /// Gets or sets the domain administrator user name.
        /// </summary>
        public string DomainAdminUserName
        {
            get { return GetValue(DomainAdminUserNameKey); }
            set { SetValue(DomainAdminUserNameKey, value); }
        }

        /// <summary>
        /// Gets or sets the encrypted domain administrator password.
        /// </summary>
        public string DomainAdminEncryptedPassword
        {
            get { return GetValue(DomainAdminEncryptedPasswordKey); }
            set { SetValue(DomainAdminEncryptedPasswordKey, value); }
        }

        /// <summary>
        /// Gets or sets the name of the web server.
        /// </summary>
        public string WebServerName
        {
            get { return GetValue(WebServerNameKey); }
            set { SetValue(WebServerNameKey, value); }
        }

        /// <summary>
        /// Gets or sets the name of the anonymous web user.
        /// </summary>
        public string AnonymousWebUserName
        {
            get { return GetValue(AnonymousWebUserNameKey); }
            set { SetValue(AnonymousWebUserNameKey, value); }
        }

        /// <summary>
        /// Gets or sets the user name of the directory importer account.
        /// </summary>
        public string DirectoryImporterUserName
        {
            get { return GetValue(DirectoryImporterUserNameKey); }
            set { SetValue(DirectoryImporterUserNameKey, value); }
        }

        /// <summary>
        /// Gets or sets the encrypted password of the directory importer account.
        /// </summary>
        public string DirectoryImporterEncryptedPassword
        {
            get { return GetValue(DirectoryImporterEncryptedPasswordKey); }
            set { SetValue(DirectoryImporterEncryptedPasswordKey, value); }
        }

        /// <summary>
        /// Reads the values of a system root from its DeploymentValues.config, when it has one.
        /// </summary>
        /// <param name="systemRoot">The system root.</param>
        public static DeploymentValues Build(DirectoryInfo systemRoot)
        {
            DeploymentValues deploymentValues = new DeploymentValues(systemRoot);
            string configurationFile = Path.Combine(systemRoot.FullName, DeploymentConstants.DeploymentValuesFileName);
            if (File.Exists(configurationFile))
            {
                foreach (XElement setting in GetAppSettings(XDocument.Load(configurationFile)).Elements("add"))
                {
                    deploymentValues.values[(string)setting.Attribute("key")] = (string)setting.Attribute("value");
                }
            }

            return deploymentValues;
        }

        /// <summary>
        /// Sets each stored value in the appSettings of a configuration file, keeping the rest of it.
        /// </summary>
        /// <param name="configurationFile">The configuration file, made when missing.</param>
        public void Save(FileInfo configurationFile)
        {
            XDocument document = configurationFile.Exists ? XDocument.Load(configurationFile.FullName) : new XDocument(new XElement("configuration"));
            XElement appSettings = GetAppSettings(document);
            foreach (KeyValuePair<string, string> value in values)
            {
                XElement setting = null;
                foreach (XElement candidate in appSettings.Elements("add"))
                {
                    if ((string)candidate.Attribute("key") == value.Key)
                    {
                        setting = candidate;
                    }
                }

                if (setting == null)
                {
                    setting = new XElement("add", new XAttribute("key", value.Key));
                    appSettings.Add(setting);
                }

                setting.SetAttributeValue("value", value.Value == null ? string.Empty : value.Value);
            }

            document.Save(configurationFile.FullName);
        }

        private static XElement GetAppSettings(XDocument document)
        {
            XElement appSettings = document.Root.Element(AppSettingsElementName);
            if (appSettings == null)
            {
                appSettings = new XElement(AppSettingsElementName);
                document.Root.Add(appSettings);
            }

            return appSettings;
        }

        private string GetValue(string key)
        {
            string value = null;
            values.TryGetValue(key, out value);
            return value;
        }

        private void SetValue(string key, string value)
        {
            values[key] = value;
        }
    }
}
