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
