using System;
using System.Collections.Generic;

using OSGeo.FDO.Commands;
using OSGeo.FDO.Connections;

namespace Autodesk.Gis.Map.UI.DataExtension
{
    /// <summary>
    /// The bridge between the dialogs and the host's native extension model: every native object is
    /// reached through a pointer, every string handed back as a NUL-terminated UTF-16 string.
    /// </summary>
    public static unsafe class Shim
    {
        public static char* GetAcadHelpFile()
        {
            return MdfModel.Native.CharPointer(AcDbHostApplicationServices.HelpFile);
        }

        public static void DestroyCalculatedProperty(MdfModel.Extension* pExtension, string sName)
        {
            MdfModel.ExtensionData extension = MdfModel.Native.Data(pExtension);
            extension.CalculatedProperties.Remove(extension.FindCalculatedProperty(sName));
        }

        /// <summary>
        /// True when the feature source is connected and its provider can write to it, so that the
        /// extension can be changed.
        /// </summary>
        public static bool IsConnectedForModification(string sFeatureSource, MdfModel.Extension* pExtension, string sClassName)
        {
            IConnection connection = DataExtensionApi.OpenConnection(sFeatureSource);
            return connection != null && Array.IndexOf(connection.CommandCapabilities.Commands, (int)CommandType.CommandType_Insert) >= 0;
        }

        public static IList<MdfModel.JoinData> GetJoins(MdfModel.Extension* pExtension)
        {
            return MdfModel.Native.Data(pExtension).Joins;
        }

        public static MdfModel.Vec2S* GetCalculatedProps(MdfModel.Extension* pExtension)
        {
            return MdfModel.Native.Pointer<MdfModel.Vec2S>(MdfModel.Native.Data(pExtension).CalculatedProperties);
        }

        public static int VecSGetCount(MdfModel.Vec2S* pVector)
        {
            return ((List<MdfModel.CalculatedPropertyData>)MdfModel.Native.Target(pVector)).Count;
        }

        public static MdfModel.CalculatedProperty* VecSGetAt(MdfModel.Vec2S* pVector, int index)
        {
            return MdfModel.Native.Pointer<MdfModel.CalculatedProperty>(((List<MdfModel.CalculatedPropertyData>)MdfModel.Native.Target(pVector))[index]);
        }

        /// <summary>
        /// The text that a calculated property joins into its value: its expression.
        /// </summary>
        public static MdfModel.MdfString* CalculatedPropGetJoinName(MdfModel.CalculatedProperty* pProperty)
        {
            return MdfModel.Native.Pointer<MdfModel.MdfString>(((MdfModel.CalculatedPropertyData)MdfModel.Native.Target(pProperty)).Expression);
        }

        public static MdfModel.MdfString* CalculatedPropGetName(MdfModel.CalculatedProperty* pProperty)
        {
            return MdfModel.Native.Pointer<MdfModel.MdfString>(((MdfModel.CalculatedPropertyData)MdfModel.Native.Target(pProperty)).Name);
        }

        public static char* StrGetCStr(MdfModel.MdfString* pString)
        {
            return MdfModel.Native.CharPointer((string)MdfModel.Native.Target(pString));
        }
    }
}
