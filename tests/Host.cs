/*
 * Builds the host the tests run against. It writes four device descriptions to a temporary file,
 * loads them into a new DeviceObjectFactory, creates a fresh Project with that factory, and
 * publishes the project as the system IObjectManager. Both test classes call Start in their
 * constructors, which xUnit runs before every test, so each test begins with an empty tree.
 * Identification and Create turn a device id into the type, id and version triple the factory
 * looks up, always type 1 and version 1.
 */
using System;
using System.IO;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using Xunit;

// The tests share the host's one registry of system instances.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Zallanex.Automation.OEM.MxxxSerialLines.Tests
{
    /// <summary>
    /// Sets the stand-in host up as the host does: a new open project with the device object factory.
    /// </summary>
    static class Host
    {
        /// <summary>
        /// string.Format fills {0} with the id of the device this item names, so Format(Item,
        /// "Mgr") gives deviceId='Mgr'. The Item's inner XML becomes the connector's
        /// CustomItem.Data.
        /// </summary>
        const string Item = "<Item name='se:DefaultSerialManager'><se:DefaultSerialManager xmlns:se='urn:se' deviceType='1' deviceId='{0}' version='1'/></Item>";

        /// <summary>
        /// Mgr carries a defaultInstanceName. Plc has a Child connector and an implicit Parent one.
        /// Gateway's two connectors are both explicit. Broken's item names the id Missing, which
        /// has no Device element.
        /// </summary>
        static readonly string s_descriptions = "<Devices>" +
            "<Device type='1' id='Mgr' version='1' name='Serial Manager' defaultInstanceName='485 Port (A)'>" +
            "<Connector role='Parent' name='Com'>" + string.Format(Item, "Mgr") + "</Connector></Device>" +
            "<Device type='1' id='Plc' version='1' name='Plc'><Connector role='Child' name='Out'/>" +
            "<Connector role='Parent' name='Com'>" + string.Format(Item, "Mgr") + "</Connector></Device>" +
            "<Device type='1' id='Gateway' version='1' name='Gateway'>" +
            "<Connector role='Parent' explicit='true' name='Com'>" + string.Format(Item, "Mgr") + "</Connector>" +
            "<Connector role='Child' explicit='true' name='Up'>" + string.Format(Item, "Mgr") + "</Connector></Device>" +
            "<Device type='1' id='Broken' version='1' name='Broken'><Connector role='Parent' name='Com'>" +
            string.Format(Item, "Missing") + "</Connector></Device></Devices>";

        internal static Project Project;
        internal static DeviceObjectFactory Factory;

        internal static void Start()
        {
            string stFile = Path.GetTempFileName();
            File.WriteAllText(stFile, s_descriptions);
            Factory = new DeviceObjectFactory(stFile);
            Project = new Project();
            // Registering again replaces the previous test's project in the shared registry, so
            // lookups see only this test's objects.
            Project.RegisterFactory(new Guid("{84d12aa5-3225-473b-9df6-18af40889bdf}"), Factory);
            ComponentManager.Singleton.InstanceFactory.RegisterSystemInstance(typeof(IObjectManager).FullName, Project);
        }

        /// <summary>
        /// For example, Identification("Plc") gives { "1", "Plc", "1" }, matching the type, id and
        /// version attributes that DeviceObjectFactory.Create compares.
        /// </summary>
        internal static string[] Identification(string stId) => new[] { "1", stId, "1" };

        /// <summary>
        /// The device is created but not added, so its MetaObject stays null.
        /// </summary>
        internal static IDeviceObject Create(string stId) => (IDeviceObject)Factory.Create(Identification(stId));
    }
}
