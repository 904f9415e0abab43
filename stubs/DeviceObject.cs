// Stand-in for the host IDE's SDK: device objects and the host's device object factory.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;

namespace _3S.CoDeSys.DeviceObject
{
    public interface IDeviceObject : IObject
    {
        IConnector[] Connectors { get; }
        IDeviceInfo DeviceInfo { get; }
        IMetaObject MetaObject { get; }
    }

    public interface IDeviceInfo
    {
        string Name { get; }
    }

    public interface IDeviceInfo2 : IDeviceInfo
    {
        string DefaultInstanceName { get; }
    }

    public enum ConnectorRole { Parent, Child }

    public interface IConnector
    {
        bool IsExplicit { get; }
        ConnectorRole ConnectorRole { get; }
        ICustomItem[] CustomItems { get; }
    }

    public interface IExplicitConnector : IConnector, IObject
    {
    }

    public interface ICustomItem
    {
        string Name { get; }
        string Data { get; }
    }

    internal class DeviceObject : IDeviceObject
    {
        public IConnector[] Connectors { get; set; } = new IConnector[0];
        public IDeviceInfo DeviceInfo { get; set; } = new DeviceInfo();
        public IMetaObject MetaObject { get; set; }
    }

    internal class DeviceInfo : IDeviceInfo2
    {
        public string Name { get; set; } = string.Empty;
        public string DefaultInstanceName { get; set; }
    }

    internal class Connector : IConnector
    {
        public string Name { get; set; }
        public bool IsExplicit => this is ExplicitConnector;
        public ConnectorRole ConnectorRole { get; set; }
        public ICustomItem[] CustomItems { get; set; }
    }

    internal class ExplicitConnector : Connector, IExplicitConnector
    {
    }

    internal class CustomItem : ICustomItem
    {
        public string Name { get; set; }
        public string Data { get; set; }
    }

    /// <summary>
    /// The host's device object factory. It reads device descriptions from an XML file: Device
    /// elements (type, id, version, name, optional defaultInstanceName) holding Connector elements
    /// (role, explicit, name) that hold Item elements (name; the inner XML is the item's data).
    /// </summary>
    public class DeviceObjectFactory : IObjectFactory
    {
        XmlDocument m_descriptions = new XmlDocument();

        public DeviceObjectFactory(string stDescriptionFile)
        {
            m_descriptions.Load(stDescriptionFile);
        }

        /// <summary>
        /// Builds a new device from the description of that type, id and version.
        /// </summary>
        public IObject Create(string[] stBatchArguments)
        {
            // Descriptions come only from the XML file given to the constructor, not from the
            // host's installed devices. A triple with no matching Device element throws
            // ArgumentException.
            XmlElement device = m_descriptions.DocumentElement.ChildNodes.OfType<XmlElement>().FirstOrDefault(element =>
                element.GetAttribute("type") == stBatchArguments[0] && element.GetAttribute("id") == stBatchArguments[1] &&
                element.GetAttribute("version") == stBatchArguments[2])
                ?? throw new ArgumentException("No device description for " + string.Join(" ", stBatchArguments));
            return new DeviceObject
            {
                DeviceInfo = new DeviceInfo
                {
                    Name = device.GetAttribute("name"),
                    DefaultInstanceName = device.GetAttributeNode("defaultInstanceName")?.Value
                },
                Connectors = device.SelectNodes("Connector").Cast<XmlElement>().Select(CreateConnector).ToArray()
            };
        }

        static IConnector CreateConnector(XmlElement element)
        {
            Connector connector = element.GetAttribute("explicit") == "true" ? new ExplicitConnector() : new Connector();
            connector.Name = element.GetAttribute("name");
            connector.ConnectorRole = (ConnectorRole)Enum.Parse(typeof(ConnectorRole), element.GetAttribute("role"));
            connector.CustomItems = element.SelectNodes("Item").Cast<XmlElement>()
                .Select(item => new CustomItem { Name = item.GetAttribute("name"), Data = item.InnerXml }).ToArray();
            return connector;
        }

        public IObject Create() => new DeviceObject();
        public bool AcceptsParentObject(IObject parentObject) => true;
        public string Description => "Device";
        public Type[] EmbeddedObjectTypes => new Type[0];
        public Icon LargeIcon => null;
        public string Name => "Device";
        public Guid Namespace => Guid.Empty;
        public string ObjectBaseName => "Device";
        public Control ObjectNameControl => null;
        public Type ObjectType => typeof(DeviceObject);
        public Icon SmallIcon => null;
        public Control WizardPage => null;

        /// <summary>
        /// Adds the device's explicit connectors under it, named by the connector's name.
        /// </summary>
        public void ObjectCreated(int nProjectHandle, Guid guidObject)
        {
            IDeviceObject device = (IDeviceObject)ObjectMgr.GetObjectToRead(nProjectHandle, guidObject).Object;
            foreach (ExplicitConnector connector in device.Connectors.OfType<ExplicitConnector>())
                ObjectMgr.AddObject(nProjectHandle, guidObject, Guid.NewGuid(), connector, connector.Name, -1);
        }

        /// <summary>
        /// What the host does when a user adds a device: create it, add it, then call ObjectCreated.
        /// </summary>
        public Guid AddDevice(int nProjectHandle, Guid parentGuid, string stName, string[] identification)
        {
            Guid objectGuid = ObjectMgr.AddObject(nProjectHandle, parentGuid, Guid.NewGuid(), Create(identification), stName, -1);
            ObjectCreated(nProjectHandle, objectGuid);
            return objectGuid;
        }

        static IObjectManager ObjectMgr =>
            (IObjectManager)ComponentManager.Singleton.InstanceFactory.GetSystemInstance(typeof(IObjectManager).FullName);
    }
}
