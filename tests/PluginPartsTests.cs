/*
 * Checks the plug-in's helpers against the host classes one at a time. The tests cover how
 * MxxxDeviceObjectTool turns names into IEC identifiers, picks an instance name base and makes
 * identifiers unique, and what MxxxSerialLinesFactory creates and reports. The constructor calls
 * Host.Start, so every test begins with an empty project published as the object manager.
 */
using System;
using System.IO;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using Xunit;

namespace Zallanex.Automation.OEM.MxxxSerialLines.Tests
{
    public class PluginPartsTests
    {
        /// <summary>
        /// An object that is not a device, used to show that its name does not count as taken.
        /// </summary>
        class Folder : IObject
        {
        }

        public PluginPartsTests()
        {
            Host.Start();
        }

        [Fact]
        public void BuildIecIdentifierReplacesIllegalCharactersAndEscapesKeywords()
        {
            // The expected value turns each run of spaces and parentheses into one underscore and
            // puts one before the leading digit. TASK is in the keyword list of the Scanner under
            // stubs, which upper-cases before comparing, so "Task" gets a trailing underscore.
            Assert.Equal("_485_Port_A_", MxxxDeviceObjectTool.BuildIecIdentifier("485 Port (A)"));
            Assert.Equal("Task_", MxxxDeviceObjectTool.BuildIecIdentifier("Task"));
        }

        [Fact]
        public void InstanceNameBaseIsTheDefaultInstanceNameElseTheDeviceName()
        {
            // Mgr's defaultInstanceName "485 Port (A)" comes back as an identifier. Gateway has no
            // defaultInstanceName, so its device name is used.
            Assert.Equal("_485_Port_A_", MxxxDeviceObjectTool.CreateInstanceNameBase(Host.Create("Mgr").DeviceInfo));
            Assert.Equal("Gateway", MxxxDeviceObjectTool.CreateInstanceNameBase(Host.Create("Gateway").DeviceInfo));
        }

        [Fact]
        public void UniqueIdentifierSkipsDeviceNamesOnly()
        {
            // X and X1 are held by devices, so X gives X2. Y is held only by a Folder, so it stays
            // free. An empty name must fail the check.
            Host.Project.AddObject(0, Guid.Empty, Guid.NewGuid(), Host.Create("Gateway"), "X", -1);
            Host.Project.AddObject(0, Guid.Empty, Guid.NewGuid(), Host.Create("Gateway"), "X1", -1);
            Host.Project.AddObject(0, Guid.Empty, Guid.NewGuid(), new Folder(), "Y", -1);

            Assert.Equal("X2", MxxxDeviceObjectTool.CreateUniqueIdentifier(0, "X"));
            Assert.Equal("Y", MxxxDeviceObjectTool.CreateUniqueIdentifier(0, "Y"));
            Assert.False(MxxxDeviceObjectTool.CheckUniqueIdentifier(0, string.Empty));
        }

        [Fact]
        public void FactoryCreatesTheDeviceFactorysDevice()
        {
            MxxxSerialLinesFactory factory = new MxxxSerialLinesFactory();

            Assert.Equal("Serial Manager", ((IDeviceObject)factory.Create(Host.Identification("Mgr"))).DeviceInfo.Name);
            Assert.Null(factory.WizardPage);
        }

        [Fact]
        public void FactoryWithoutDeviceFactoryReportsTheErrorAndFails()
        {
            // A fresh Project with no factory registered replaces the one Host.Start published.
            // Its GetFactory throws KeyNotFoundException for any guid.
            ComponentManager.Singleton.InstanceFactory.RegisterSystemInstance(typeof(IObjectManager).FullName, new Project());
            TextWriter standardError = Console.Error;
            StringWriter error = new StringWriter();
            // Standard error is captured because MessageService.Error writes there.
            Console.SetError(error);
            MxxxSerialLinesFactory factory = new MxxxSerialLinesFactory();

            // ObjectCreated is expected to report nothing. Create is expected to report an error
            // mentioning KeyNotFoundException and then throw NullReferenceException.
            factory.ObjectCreated(0, Guid.Empty);
            Assert.Equal(string.Empty, error.ToString());
            Assert.Throws<NullReferenceException>(() => factory.Create(Host.Identification("Mgr")));
            Console.SetError(standardError);
            Assert.Contains("KeyNotFoundException", error.ToString());
        }
    }
}
