// Stand-in for the CAD host's runtime API (Autodesk.AutoCAD.Runtime): the plug-in start and command
// registration that the host program stand-in (stubs/CadHost) reads.
using System;

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>Implemented by a plug-in; the host calls Initialize after loading it.</summary>
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    [Flags]
    public enum CommandFlags
    {
        Modal = 0,
        Transparent = 1,
        UsePickSet = 2
    }

    /// <summary>Marks a public static method as the command GlobalName of the host.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string groupName, string globalName, CommandFlags flags)
            : this(groupName, globalName, null, flags, null)
        {
        }

        public CommandMethodAttribute(string groupName, string globalName, string localizedNameId, CommandFlags flags, string helpTopic)
        {
            GroupName = groupName;
            GlobalName = globalName;
            LocalizedNameId = localizedNameId;
            Flags = flags;
            HelpTopic = helpTopic;
        }

        public string GroupName { get; private set; }
        public string GlobalName { get; private set; }
        public string LocalizedNameId { get; private set; }
        public CommandFlags Flags { get; private set; }
        public string HelpTopic { get; private set; }
    }
}

namespace Autodesk.AutoCAD.Runtime
{
    /// <summary>Makes a command available only where the named host module file exists.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class FileExistsConditionAttribute : Attribute
    {
        public FileExistsConditionAttribute(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; private set; }
    }

    /// <summary>The status codes that the stand-in reports.</summary>
    public enum ErrorStatus
    {
        OK = 0,
        InvalidInput = 5,
        KeyNotFound = 6,
        NullObjectId = 11,
        FileNotFound = 25,
        UserBreak = 42,
        WasErased = 84,
        NotApplicable = 87,
        InvalidFileFormat = 90,
        UnexpectedMemoryCorruption = 158,
        OperationOnMdiThreadOnly = 468,
        /// <summary>An underlay item that holds nothing to show (the value of the plug-ins' broken-reference code).</summary>
        BrokenUnderlayReference = 2000
    }

    /// <summary>The host's error, carrying its status.</summary>
    public class Exception : System.Exception
    {
        public Exception(ErrorStatus errorStatus)
            : base(errorStatus.ToString())
        {
            ErrorStatus = errorStatus;
        }

        public Exception(ErrorStatus errorStatus, string message)
            : base(message)
        {
            ErrorStatus = errorStatus;
        }

        public ErrorStatus ErrorStatus { get; private set; }
    }

    public static class Interop
    {
        public static void ThrowExceptionForErrorStatus(int errorStatus)
        {
            if (errorStatus != (int)ErrorStatus.OK)
                throw new Exception((ErrorStatus)errorStatus);
        }
    }

    /// <summary>Base of the host's objects; GetClass gives a type's runtime class.</summary>
    public abstract class RXObject : IDisposable
    {
        public static RXClass GetClass(Type type)
        {
            return new RXClass(type);
        }

        public virtual void Dispose()
        {
        }
    }

    /// <summary>A runtime class: its DXF name (the type's name in upper case).</summary>
    public sealed class RXClass
    {
        internal RXClass(Type type)
        {
            DxfName = type.Name.ToUpperInvariant();
        }

        public string DxfName { get; private set; }
    }
}
