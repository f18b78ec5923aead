using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Xml;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Drarenor.Controls;

namespace TreeBuilder
{
    /// <summary>
    /// The About Window.
    /// </summary>
    public partial class AboutBox : Window
    {
        #region Members

        private const string propertyNameTitle = "Title";
        private const string propertyNameDescription = "Description";
        private const string propertyNameProduct = "Product";
        private const string propertyNameCopyright = "Copyright";
        private const string propertyNameCompany = "Company";
        private const string xPathRoot = "ApplicationInfo/";
        private const string xPathTitle = "ApplicationInfo/Title";
        private const string xPathVersion = "ApplicationInfo/Version";
        private const string xPathDescription = "ApplicationInfo/Description";
        private const string xPathProduct = "ApplicationInfo/Product";
        private const string xPathCopyright = "ApplicationInfo/Copyright";
        private const string xPathCompany = "ApplicationInfo/Company";
        private const string xPathLink = "ApplicationInfo/Link";
        private const string xPathLinkUri = "ApplicationInfo/Link/@Uri";
        private XmlDocument xmlDoc;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor for AboutBox.
        /// </summary>
        public AboutBox()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Owner must be set so the CenterOwner startup location in the XAML has a window to center
        /// on. The parameterless constructor leaves Owner unset.
        /// </summary>
        public AboutBox(Window parent)
            : this()
        {
            Owner = parent;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Application title
        /// </summary>
        /// <returns>Returns the value of the AssemblyTitle attribute
        /// if one exists. If not then the method returns the executable
        /// filename without its extension.
        /// </returns>
        public string ProductTitle
        {
            get
            {
                // The title comes from the attribute first, then from the resource document. Only
                // when both give null or empty does it fall back to the executable name.
                string title = this.CalculatePropertyValue<AssemblyTitleAttribute>(propertyNameTitle, xPathTitle);
                if (string.IsNullOrEmpty(title))
                {
                    title = Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);
                }
                return title;
            }
        }

        /// <summary>
        /// Application version
        /// </summary>
        /// <returns>Returns a string representing the version
        /// value of an assembly contained in the assembly
        /// version attribute [assembly: AssemblyVersion("1.0.*")]
        /// If the version attribute value is not found then
        /// the value from the resource document is returned.</returns>
        public string Version
        {
            get
            {
                string version = string.Empty;
                Version objVersion =
                    Assembly.GetExecutingAssembly().GetName().Version;
                if (objVersion != null)
                {
                    version = objVersion.ToString();
                }
                else
                {
                    version = GetLogicalResourceString(xPathVersion);
                }
                return version;
            }
        }

        public string Description
        {
            get
            {
                return CalculatePropertyValue<AssemblyDescriptionAttribute>(
                propertyNameDescription, xPathDescription);
            }
        }

        public string Product
        {
            get
            {
                return CalculatePropertyValue<AssemblyProductAttribute>(
                propertyNameProduct, xPathProduct);
            }
        }

        public string Copyright
        {
            get
            {
                return CalculatePropertyValue<AssemblyCopyrightAttribute>(
                propertyNameCopyright, xPathCopyright);
            }
        }

        public string Company
        {
            get
            {
                return CalculatePropertyValue<AssemblyCompanyAttribute>(
                propertyNameCompany, xPathCompany);
            }
        }

        public string LinkText
        {
            get
            {
                return GetLogicalResourceString(xPathLink);
            }
        }

        public string LinkUri
        {
            get
            {
                return GetLogicalResourceString(xPathLinkUri);
            }
        }

        #endregion

        #region Private Methods

        private string CalculatePropertyValue<T>(string propertyName, string xpathQuery)
        {
            string myValue = string.Empty;
            object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(T), false);
            if (attributes.Length > 0)
            {
                T attribute = (T)attributes[0];
                PropertyInfo propInfo = attribute.GetType().
                GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
                if (propInfo != null)
                {
                    // "as string" gives null when the property is not a string.
                    myValue = propInfo.GetValue(attributes[0],
                    null) as string;
                }
            }
            // The resource document is used only for an empty string. A null from the attribute is
            // returned as is, and the bound label then shows nothing.
            if (myValue == string.Empty)
            {
                myValue = GetLogicalResourceString(xpathQuery);
            }
            return myValue;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Gets a reference to a cached version of the layout of the resource file.
        /// </summary>
        /// <remarks>
        /// Overriding this property allows extending AboutBox to provide resource
        /// file based strings.
        /// </remarks>
        protected virtual XmlDocument ResourceXmlDocument
        {
            get
            {
                // Only a document that was found is kept. While "aboutProvider" can't be found,
                // every call searches the resources again and returns null.
                if (xmlDoc == null)
                {
                    XmlDataProvider provider = TryFindResource("aboutProvider") as XmlDataProvider;
                    if (provider != null)
                        xmlDoc = provider.Document;
                }
                return xmlDoc;
            }
        }

        /// <summary>
        /// Gets a string value from the About resource file for the specified
        /// XPath query.
        /// </summary>
        /// <param name="xpathQuery">String XPath query</param>
        /// <returns>Returns the associated string resource value or an empty string
        /// if the query failed to yield a result.</returns>
        /// <remarks>
        /// Helper method that retrieves values from the active resource file.
        /// </remarks>
        protected virtual string GetLogicalResourceString(string xpathQuery)
        {
            // The result is an empty string, never null, when there is no document or no matching
            // node.
            string resourceValue = string.Empty;
            XmlDocument doc = this.ResourceXmlDocument;
            if (doc != null)
            {
                XmlNode node = doc.SelectSingleNode(xpathQuery);
                if (node != null)
                {
                    // Attribute nodes such as Link/@Uri give their Value. Elements give InnerText,
                    // which joins the text of all their descendants.
                    if (node is XmlAttribute)
                        resourceValue = node.Value;
                    else
                        resourceValue = node.InnerText;
                }
            }
            return resourceValue;
        }

        #endregion

        #region Event Handling

        private void hyperlink_RequestNavigate(object sender,
        System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            // A missing or empty link does nothing and leaves the event unhandled.
            if ((e.Uri != null) && (!String.IsNullOrEmpty(e.Uri.OriginalString)))
            {
                // Use this technique to pass a query in the Uri
                string uri = e.Uri.AbsoluteUri;
                // The shell opens the URI with its default handler. Setting Handled marks the
                // routed event as dealt with.
                Process.Start(new ProcessStartInfo(uri));
                e.Handled = true;
            }
        }
        #endregion
    }
}
