using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace TalbeRia.App.Shared
{
    /// <summary>
    /// Configuration section whose unnamed default collection holds the geometry elements, so
    /// entries sit directly inside the section element.
    /// </summary>
    public class GeometryConfigurationSection : ConfigurationSection
    {
        /// <summary>
        /// The name of the section in the application configuration file.
        /// </summary>
        public static readonly string SectionName = "geometries";

        /// <summary>
        /// The empty name makes this the default collection; IsRequired means a section with no
        /// collection fails to load.
        /// </summary>
        [ConfigurationProperty("", IsDefaultCollection = true, IsRequired = true)]
        public GeometryConfigurationElementCollection Instances
        {
            get => (GeometryConfigurationElementCollection)this[""];
            set => this[""] = value;
        }
    }

    /// <summary>
    /// A <see cref="ConfigurationElementCollection"/>  that 
    /// represents individual geometries used within the application
    /// </summary>
    public class GeometryConfigurationElementCollection : ConfigurationElementCollection, IEnumerable<GeometryConfigurationElement>
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new GeometryConfigurationElement();
        }

        /// <summary>
        /// Name is the key, so two entries with the same name in one collection are rejected as
        /// duplicates when the file is read.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((GeometryConfigurationElement)element).Name;
        }

        /// <summary>
        /// A custom indexer that will lookup and return the geometry
        /// element by the requested name
        /// </summary>
        public new GeometryConfigurationElement this[string elementName] => ((IEnumerable<GeometryConfigurationElement>)this).FirstOrDefault(item => item.Name == elementName);

        IEnumerator<GeometryConfigurationElement> IEnumerable<GeometryConfigurationElement>.GetEnumerator()
        {
            // OfType adapts the non-generic base enumeration so LINQ works over typed elements.
            return this.OfType<GeometryConfigurationElement>().GetEnumerator();
        }
    }

    /// <summary>
    /// Represents a named geometry and its corresponding view-box affiliated width and height.
    /// </summary>
    public class GeometryConfigurationElement : ConfigurationElement
    {
        [ConfigurationProperty("name", IsRequired = true, IsKey = true)]
        public string Name
        {
            get => (string)this["name"];
            set => this["name"] = value;
        }
        [ConfigurationProperty("geometry", IsRequired = true)]
        public string Geometry
        {
            get => (string)this["geometry"];
            set => this["geometry"] = value;
        }
        /// <summary>
        /// Optional; when absent the getter yields null rather than a default size, so callers must
        /// check HasValue.
        /// </summary>
        [ConfigurationProperty("size", IsRequired = false)]
        public System.Windows.Size? Size
        {
            get => (System.Windows.Size?)this["size"];
            set => this["size"] = value;
        }
        /// <summary>
        /// Optional; null when absent, which is distinct from an explicit false.
        /// </summary>
        [ConfigurationProperty("fill", IsRequired = false)]
        public bool? HasFill
        {
            get => (bool?)this["fill"];
            set => this["fill"] = value;
        }
    }
}
