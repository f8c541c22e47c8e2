// Stand-in for the CAD host program. It loads the plug-in assemblies named on its command line, calls each
// IExtensionApplication.Initialize, then reads command names from standard input and runs the public static
// method whose [CommandMethod] global name matches (case-insensitive), until the end of input. The host's own
// commands (in acmgd) are found the same way. Prompt answers are the lines that follow a command. A command
// whose [FileExistsCondition] names a host module is available where that file lies beside this program or
// where the stand-in's own readers do that module's work.
// The editor keeps the last selection as the pick-first set.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;

namespace CadHost
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            System.Windows.Forms.Application.EnableVisualStyles();
            var assemblies = new List<Assembly> { typeof(CommandMethodAttribute).Assembly };
            foreach (string arg in args)
                assemblies.Add(Assembly.LoadFrom(Path.GetFullPath(arg)));
            var commands = CommandTable.Build(assemblies);
            foreach (Assembly assembly in assemblies)
                CommandTable.InitializeApplications(assembly);
            string line;
            Console.Write("Command: ");
            while ((line = Console.In.ReadLine()) != null)
            {
                string name = line.Trim();
                if (name.Length > 0)
                {
                    Console.WriteLine(name);
                    MethodInfo method;
                    if (commands.TryGetValue(name, out method))
                        CommandTable.Run(method);
                    else
                        Console.WriteLine("Unknown command \"" + name.ToUpperInvariant() + "\".");
                }
                Console.Write("\nCommand: ");
            }
            Console.WriteLine();
            return 0;
        }
    }

    public static class CommandTable
    {
        /// <summary>Maps each [CommandMethod] global name of the assemblies to its public static method.</summary>
        public static Dictionary<string, MethodInfo> Build(IEnumerable<Assembly> assemblies)
        {
            var commands = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
            foreach (Assembly assembly in assemblies)
                foreach (Type type in assembly.GetExportedTypes())
                    foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
                        foreach (CommandMethodAttribute attribute in method.GetCustomAttributes(typeof(CommandMethodAttribute), false))
                            if (IsAvailable(method))
                                commands[attribute.GlobalName] = method;
            return commands;
        }

        /// <summary>True unless a condition on the method names a host module that is missing.</summary>
        public static bool IsAvailable(MethodInfo method)
        {
            string folder = Path.GetDirectoryName(typeof(CommandTable).Assembly.Location);
            foreach (FileExistsConditionAttribute condition in method.GetCustomAttributes(typeof(FileExistsConditionAttribute), false))
                if (!File.Exists(Path.Combine(folder, condition.FileName))
                    && !UnderlayHost.ReaderModules.Contains(condition.FileName, StringComparer.OrdinalIgnoreCase))
                    return false;
            return true;
        }

        public static void InitializeApplications(Assembly assembly)
        {
            foreach (Type type in assembly.GetExportedTypes())
                if (typeof(IExtensionApplication).IsAssignableFrom(type) && !type.IsAbstract && !type.IsInterface)
                    ((IExtensionApplication)Activator.CreateInstance(type)).Initialize();
        }

        /// <summary>Runs one command; an error it throws is reported, as the host does, and the session goes on.</summary>
        public static void Run(MethodInfo method)
        {
            try
            {
                method.Invoke(null, null);
            }
            catch (TargetInvocationException e)
            {
                Console.WriteLine("\nError: " + e.InnerException.GetType().Name + ": " + e.InnerException.Message);
            }
        }
    }
}
