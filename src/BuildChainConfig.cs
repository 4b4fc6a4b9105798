/*
 * Maps, for XmlSerializer, an XML document whose root is BuildChainConfig and whose Versions list
 * holds VersionDef items, each pairing an executable name with a version string.
 */
using System;
using System.Xml.Serialization;

[Serializable]
public class VersionDef
{
    [XmlElement("ExeName")]
    public string ExeName { get; set; }

    [XmlElement("Version")]
    public string Version { get; set; }
}

[Serializable]
[XmlRoot("BuildChainConfig")]
public class BuildChainConfig
{
    [XmlArray("Versions")]
    [XmlArrayItem("VersionDef", typeof(VersionDef))]
    public VersionDef[] VersionDef { get; set; }
}
