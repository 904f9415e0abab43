// Does the host's part: it loads the plug-in and lets a user add, paste, delete and undo in the project.
using System;
using System.Linq;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using Zallanex.Automation.OEM.ServicesInterface;

namespace Zallanex.Automation.OEM.MxxxSerialLines.Example
{
    /// <summary>
    /// Acts as the host at the console. It keeps one project that Main, Find and Print all use, and
    /// it registers the device factory and publishes that project before it creates any plug-in
    /// type.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Main registers this instance as the system IObjectManager, so DeviceObjectFactory's
        /// ObjectMgr lookups reach this same project.
        /// </summary>
        static Project s_project = new Project();

        static void Main(string[] args)
        {
            // args[0] is the path of the device description XML. With no argument this throws
            // IndexOutOfRangeException before anything else runs.
            DeviceObjectFactory factory = new DeviceObjectFactory(args[0]);
            s_project.RegisterFactory(new Guid("{84d12aa5-3225-473b-9df6-18af40889bdf}"), factory);
            ComponentManager.Singleton.InstanceFactory.RegisterSystemInstance(typeof(IObjectManager).FullName, s_project);

            // Creates every type in the plug-in's assembly that declares TypeGuidAttribute itself
            // (inherited attributes are not counted) and implements IMXXXServices. Each one gets
            // Init and then InitAfterUI before the next type is created.
            foreach (Type type in typeof(MxxxSerialLinesFactory).Assembly.GetTypes())
            {
                if (type.IsDefined(typeof(TypeGuidAttribute), false) && typeof(IMXXXServices).IsAssignableFrom(type))
                {
                    IMXXXServices service = (IMXXXServices)Activator.CreateInstance(type);
                    service.Init();
                    service.InitAfterUI();
                }
            }

            string stLine;
            // Each line is split on spaces with empty entries dropped. An empty line therefore
            // gives a null command, which is reported as unknown.
            while ((stLine = Console.ReadLine()) != null)
            {
                string[] words = stLine.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                string stCommand = words.FirstOrDefault();
                try
                {
                    // The forms are: add NAME TYPE ID VERSION [PARENT], paste SOURCE [TARGET],
                    // delete NAME, and undo. A missing parent or target means the top level. Extra
                    // words after add or paste are ignored, while delete and undo reject them.
                    if (stCommand == "add" && words.Length >= 5)
                        factory.AddDevice(0, Find(words, 5), words[1], new[] { words[2], words[3], words[4] });
                    else if (stCommand == "paste" && words.Length >= 2)
                        s_project.Paste(Find(words, 1), Find(words, 2));
                    else if (stCommand == "delete" && words.Length == 2)
                        s_project.Delete(Find(words, 1));
                    else if (stCommand == "undo" && words.Length == 1)
                        s_project.Undo();
                    else
                        throw new ArgumentException("Unknown command: " + stLine);
                    // Only after a command succeeds is the whole tree printed from the top level,
                    // followed by a blank line.
                    Print(Guid.Empty, string.Empty);
                    Console.WriteLine();
                }
                catch (Exception e)
                {
                    // Any exception, such as the InvalidOperationException from undo with nothing
                    // deleted, is reported by its message alone, and the loop reads the next line.
                    Console.Error.WriteLine(e.Message);
                }
            }
        }

        /// <summary>
        /// The object named words[nIndex], the top level when there is no such word.
        /// </summary>
        static Guid Find(string[] words, int nIndex)
        {
            if (nIndex >= words.Length)
                return Guid.Empty;
            Guid[] found = s_project.GetAllObjects(0, words[nIndex]);
            if (found.Length == 0)
                throw new ArgumentException("No object named " + words[nIndex]);
            // When several objects share the name, the first guid in GetAllObjects' result is
            // used.
            return found[0];
        }

        /// <summary>
        /// Prints depth first, with two more spaces of indent per level. A device P whose
        /// description is named Plc prints "P (Plc)". Objects that are not devices, such as
        /// explicit connectors, print their name alone.
        /// </summary>
        static void Print(Guid parentGuid, string stIndent)
        {
            foreach (IMetaObject meta in s_project.GetChildren(parentGuid))
            {
                IDeviceObject device = meta.Object as IDeviceObject;
                Console.WriteLine(stIndent + meta.Name + (device != null ? " (" + device.DeviceInfo.Name + ")" : string.Empty));
                Print(meta.ObjectGuid, stIndent + "  ");
            }
        }
    }
}
