using System;
using System.Text;

using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.SystemInstances;
using _3S.CoDeSys.Core.LanguageModel;
using _3S.CoDeSys.Core.Components;

using Windows=System.Windows.Forms;
using Drawing=System.Drawing;

namespace Zallanex.Automation.OEM.MxxxSerialLines
{
    public class MxxxDeviceObjectTool
    {
        #region Public methods

        /// <summary>
        /// Generate unique identifier for instance
        /// </summary>
        /// <param name="stBaseName">base name</param>
        /// <returns></returns>
        public static string CreateUniqueIdentifier(int nProjectHandle, string stBaseName)
        {
            // Numbering starts at 1, and the bare base name is tried first. So names run "X",
            // "X1", "X2", and so on.
            int nSuffix = 1;
            string stTestName = stBaseName;

            // Loops until a free name is found. An empty base never passes the check itself, so
            // "1" is tried next.
            while (!CheckUniqueIdentifier(nProjectHandle, stTestName))
            {
                stTestName = stBaseName + nSuffix.ToString();
                nSuffix++;
            }

            return stTestName;
        }


        /// <summary>
        /// Check whether stIdentifier is unique
        /// </summary>
        /// <param name="nProjectHandle">project handle</param>
        /// <param name="stIdentifier">identifier to check</param>
        /// <returns>wheter stIdentifier is unique</returns>
        public static bool CheckUniqueIdentifier(int nProjectHandle, string stIdentifier)
        {
            // empty name is not a unique one
            if (stIdentifier == string.Empty)
                return false;

            // Only device objects with the same name count as clashes. Other object types may
            // share the name.
            Guid[] allWithName = ObjectMgr.GetAllObjects(nProjectHandle, stIdentifier);

            foreach (Guid guid in allWithName)
            {
                IMetaObjectStub metaObject = ObjectMgr.GetMetaObjectStub(nProjectHandle, guid);
                if (typeof(IDeviceObject).IsAssignableFrom(metaObject.ObjectType))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Create the base instance name from the device information
        /// </summary>
        /// <returns>base instance name</returns>
        public static string CreateInstanceNameBase(IDeviceInfo info)
        {
            IDeviceInfo2 info2 = info as IDeviceInfo2;
            // The device's default instance name wins, and the plain device name is the fallback.
            if (info2 != null && info2.DefaultInstanceName != null)
            {
                return BuildIecIdentifier(info2.DefaultInstanceName);
            }

            return BuildIecIdentifier(info.Name);
        }

        /// <summary>
        /// Format a string and replace illegal characters
        /// </summary>
        /// <param name="stBase">base string</param>
        /// <returns>result</returns>
        public static string BuildIecIdentifier(string stBase)
        {
            bool bWasInUnderscore = false;
            StringBuilder strbldr = new StringBuilder();

            // Eine Zahl am Anfang erfordert ein "_" am Anfang
            if ("0123456789".IndexOf(stBase[0]) >= 0)
            {
                strbldr.Append('_');
                bWasInUnderscore = true;
            }

            // Sonderzeichen eliminieren, Klammern entfernen
            // Aufeinanderfolgende "_"-Zeichen eliminieren
            for (int i=0; i<stBase.Length; i++)
            {
                char cElem = stBase[i];
                if((cElem >= '0' && cElem <= '9') || // digit
                    (cElem >= 'a' && cElem <= 'z') || // lowercase letter
                    (cElem >= 'A' && cElem <= 'Z'))   // uppercase letter
                {
                    strbldr.Append(cElem);
                    bWasInUnderscore = false;
                }
                else
                {
                    if (!bWasInUnderscore)
                    {
                        strbldr.Append('_');
                        bWasInUnderscore = true;
                    }
                }
            }

            string stName = strbldr.ToString();

            // prüfen, ob Name ein Iec-Schlüsselwort ist
            IScanner scanner = SystemInstances.LanguageModelMgr.CreateScanner(stName, false, false, false, false);

            IToken token = null;
            scanner.GetNext(ref token);

            // wenn ja, einen "_" anhängen
            if (token.Type != TokenType.Identifier)
                return stName + "_";
            else
                return stName;
        }

        #endregion

        #region Internal properties

        /// <summary>
        /// The host's object manager, looked up as the host registered it
        /// </summary>
        internal static IObjectManager ObjectMgr
        {
            get
            {
                return (IObjectManager)ComponentManager.Singleton.InstanceFactory.GetSystemInstance(
                    typeof(IObjectManager).FullName);
            }
        }

        #endregion
    }
}
