/*
 * Maps an app.config-style file for XmlSerializer: a "configuration" root holding a startup
 * section with its supportedRuntime attributes and an appSettings list of add elements carrying
 * key and value attributes. SetupService looks up and changes settings only through
 * AppSettings.Add.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ELDEVEX.Setup
{
    [XmlRoot(ElementName = "configuration")]
    public class Configuration
    {
        [XmlElement(ElementName = "startup")]
        public Startup Startup { get; set; }
        [XmlElement(ElementName = "appSettings")]
        public AppSettings AppSettings { get; set; }
        [XmlAttribute(AttributeName = "xmlns")]
        public string xmlns { get; set; } = "";
    }

    [XmlRoot(ElementName = "supportedRuntime")]
    public class SupportedRuntime
    {
        [XmlAttribute(AttributeName = "version")]
        public string Version { get; set; }
        [XmlAttribute(AttributeName = "sku")]
        public string Sku { get; set; }
    }

    [XmlRoot(ElementName = "startup")]
    public class Startup
    {
        [XmlElement(ElementName = "supportedRuntime")]
        public SupportedRuntime SupportedRuntime { get; set; }
    }

    [XmlRoot(ElementName = "add")]
    public class Add
    {
        [XmlAttribute(AttributeName = "key")]
        public string Key { get; set; }
        [XmlAttribute(AttributeName = "value")]
        public string Value { get; set; }
    }

    [XmlRoot(ElementName = "appSettings")]
    public class AppSettings
    {
        /// <summary>
        /// As an XmlElement list, every add element sits directly under appSettings with no wrapper
        /// and keeps its file order, so a lookup by key that takes the first match ignores later
        /// duplicates.
        /// </summary>
        [XmlElement(ElementName = "add")]
        public List<Add> Add { get; set; }
    }
}
