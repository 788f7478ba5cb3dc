/*
 * A process-wide singleton that loads XAML resource dictionary files and answers style lookups
 * from them. AddElementToResourceDictionary loads each file once, keyed by its last path segment.
 * GetStyleByStyleName returns a style's Property/Value setters as a dictionary; it parses the
 * style from the loaded files on first request and keeps the result for later calls. A style is
 * found only if its file was added before the lookup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Cyravex.Business.Configuration;
using Cyravex.Collections.Generic;
using Cyravex.ServiceLocation;

namespace Cyravex.Base.Windows.SelectionTool.Controls.Xaml
{
    internal class XamlRendererStyles
    {
        /// <summary>
        /// The instance is created when the type is first initialized, so the service locator must
        /// already provide IConfiguration at that point.
        /// </summary>
        private static readonly XamlRendererStyles Instance = new XamlRendererStyles();
        private readonly Dictionary<string, XElement> _resourceDictionaries;
        private readonly Dictionary<string, Dictionary<string, string>> _stylesDictionaries;
        private readonly string _location;
        private readonly IConfiguration _configuration;

        private XamlRendererStyles()
        {
            _configuration = ServiceLocator.Current.GetInstance<IConfiguration>();
            _resourceDictionaries = new Dictionary<string, XElement>();
            _stylesDictionaries = new Dictionary<string, Dictionary<string, string>>();
            var baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // A null DataFolderPath becomes an empty string, which leaves _location as the
            // application base directory.
            _location = Path.Combine(baseDirectory, DataFolderPath ?? "");
        }

        public string DataFolderPath
        {
            get { return _configuration.DataFolderPath; }
        }

        public void AddElementToResourceDictionary(string fileName)
        {
            // Only the part after the last slash is used as the key, so after "a/Styles.xaml" is
            // loaded, "b/Styles.xaml" maps to the same key Styles.xaml and is skipped.
            var fileNameSplit = fileName.Split(Convert.ToChar("/"));
            if (!_resourceDictionaries.Keys.Contains(fileNameSplit[fileNameSplit.Length - 1]))
            {
                // The first place tried is the PotentialDistribution folder under the data
                // location, with the whole fileName, including any subfolders, appended.
                var location = _location + @"\PotentialDistribution\" + fileName;
                if (!File.Exists(location))
                {
                    // As a fallback, every directory beneath the executing assembly's folder is
                    // searched for fileName, and the first returned match is loaded.
                    var currentPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    if (currentPath == null)
                    {
                        throw new Exception("");
                    }

                    var files = Directory.GetFiles(currentPath, fileName, SearchOption.AllDirectories);

                    if (!files.Any())
                    {
                        throw new FileNotFoundException("file '" + fileName + "' could not found.");
                    }
                    location = files.FirstOrDefault();
                }

                // XElement.Load throws if the file is not well-formed XML; in that case nothing is
                // stored under the key, and a later call tries again.
                var resourceElement = XElement.Load(location);
                _resourceDictionaries.Add(fileNameSplit[fileNameSplit.Length - 1], resourceElement);
            }
        }

        public static XamlRendererStyles GetInstance()
        {
            return Instance;
        }

        public Dictionary<string, string> GetStyleByStyleName(string styleName)
        {
            // A style that has already been interpreted is served from _stylesDictionaries;
            // otherwise the loaded files are searched, which yields null when no file defines the
            // name.
            return _stylesDictionaries.Keys.Contains(styleName) ? _stylesDictionaries.GetKeyValue(styleName) : ReadStyleFromResourceDictionary(styleName);
        }

        /// <summary>
        /// Each child that has both a Property and a Value attribute becomes one entry, and
        /// children missing either are skipped; a repeated Property within one style makes
        /// Dictionary.Add throw.
        /// </summary>
        private Dictionary<string, string> InterpretStyle(string styleName, XElement xElement)
        {
            var styleProperties = new Dictionary<string, string>();
            foreach (var setterElement in xElement.Elements())
            {
                var propertyAttribute = setterElement.Attribute(XName.Get("Property"));
                var valueAttribute = setterElement.Attribute(XName.Get("Value"));

                if (propertyAttribute != null && valueAttribute != null)
                {
                    styleProperties.Add(propertyAttribute.Value, valueAttribute.Value);
                }
            }
            // Stores the result so the next lookup of the same name skips the file search; Add
            // would throw on an existing key, so this is reached only for names not yet stored.
            _stylesDictionaries.Add(styleName, styleProperties);
            return styleProperties;
        }

        private Dictionary<string, string> ReadStyleFromResourceDictionary(string styleName)
        {
            foreach (var resource in _resourceDictionaries)
            {
                foreach (var element in resource.Value.Elements())
                {
                    // Any attribute whose local name is Key matches, so x:Key is found without
                    // checking its namespace; the first matching element found ends the search.
                    if (element.Attributes().Any(xAttribute => xAttribute.Name.LocalName == "Key" && xAttribute.Value == styleName))
                    {
                        return InterpretStyle(styleName, element);
                    }
                }
            }
            // A miss is not stored, so each later lookup of an unknown name searches all the files
            // again.
            return null;
        }
    }
}
