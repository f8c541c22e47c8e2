// Plays the host's part for AudConfig: opens the configuration dialog through its COM-visible loader,
// with the job file given on the command line (as the host does from a drawing) or without one.
using System;
using AudConfig;

namespace AudConfigLauncher
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            IAudCfgLoader loader = new AudCfgLoader();
            if (args.Length > 0)
            {
                loader.OpenCfgDialogWithJobFile(args[0]);
            }
            else
            {
                loader.OpenCfgDialog();
            }
        }
    }
}
