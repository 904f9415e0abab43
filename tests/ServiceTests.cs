/*
 * Runs the plug-in's service on the host and checks which manager devices end up in the tree.
 * Before each test the constructor starts a fresh host and calls Init, then InitAfterUI. Devices
 * are added through the factory, which raises the project's ObjectAdded, and the tests read back
 * the child names under each object.
 */
using System;
using System.Linq;
using Xunit;

namespace Zallanex.Automation.OEM.MxxxSerialLines.Tests
{
    public class ServiceTests
    {
        public ServiceTests()
        {
            Host.Start();
            MxxxSeriaLinesService service = new MxxxSeriaLinesService();
            service.Init();
            service.InitAfterUI();
        }

        /// <summary>
        /// Names each device after its id and adds it at the top level.
        /// </summary>
        static Guid Add(string stId) => Host.Factory.AddDevice(0, Guid.Empty, stId, Host.Identification(stId));

        static string[] Children(Guid parentGuid) => Host.Project.GetChildren(parentGuid).Select(meta => meta.Name).ToArray();

        /// <summary>
        /// GetChildren returns an array, so an index with no child throws IndexOutOfRangeException.
        /// </summary>
        static Guid Child(Guid parentGuid, int nIndex) => Host.Project.GetChildren(parentGuid)[nIndex].ObjectGuid;

        [Fact]
        public void DeviceGetsTheManagerNamedByItsImplicitParentConnector()
        {
            Guid first = Add("Plc");
            Guid second = Add("Plc");

            // The first manager holds _485_Port_A_, so the second manager is expected to get
            // suffix 1.
            Assert.Equal(new[] { "_485_Port_A_" }, Children(first));
            Assert.Equal(new[] { "_485_Port_A_1" }, Children(second));
        }

        [Fact]
        public void ExplicitParentConnectorGetsTheManagerAndAChildConnectorNone()
        {
            Guid gateway = Add("Gateway");

            // ObjectCreated adds the explicit connectors Com and Up as Gateway's only children.
            // The manager is expected under the Parent connector Com, and nothing under Up.
            Assert.Equal(new[] { "Com", "Up" }, Children(gateway));
            Assert.Equal(new[] { "_485_Port_A_" }, Children(Child(gateway, 0)));
            Assert.Empty(Children(Child(gateway, 1)));
        }

        [Fact]
        public void PasteAndUndoAddNoSecondManager()
        {
            Guid plc = Add("Plc");
            Host.Project.Paste(plc, Guid.Empty);
            // The copy lands at index 1 as Plc1. Project.Copy renames its manager _485_Port_A_1,
            // and no second manager may appear beside it.
            Assert.Equal(new[] { "_485_Port_A_1" }, Children(Child(Guid.Empty, 1)));

            Host.Project.Delete(plc);
            // Undo re-adds the same objects with their old guids, raising ObjectAdded while InUndo
            // is true. The restored Plc is expected back at index 0 with one manager.
            Host.Project.Undo();
            Assert.Equal(plc, Child(Guid.Empty, 0));
            Assert.Equal(new[] { "_485_Port_A_" }, Children(plc));
        }

        [Fact]
        public void ItemNamingNoDescribedDeviceAddsNoManagerAndTheNextDeviceGetsOne()
        {
            // Broken's item names a device with no description, so it is expected to get no
            // manager. The next device still gets one with the unsuffixed name.
            Guid broken = Add("Broken");
            Guid plc = Add("Plc");

            Assert.Empty(Children(broken));
            Assert.Equal(new[] { "_485_Port_A_" }, Children(plc));
        }
    }
}
