/*
 * Command-line example that packs a folder into a package, opens that package into a target folder
 * and, given two more arguments, shows a help page. Main chains two calls to Run, each of which
 * runs one step in a modal progress dialog and reads back any exception the dialog kept. Help is
 * shown only after both steps worked. The exit code is 0 on success, 1 on any failure and 2 on a
 * wrong argument count.
 */
using System;
using PRIRETIA.ACE.PCKGHLP.Foundation.Private;

namespace PckgHlpExample
{
    /// <summary>
    /// Creates a package from a folder and opens it into a target folder, each behind the
    /// progress dialog; given a help page and a language code, then shows that help page.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Windows Forms dialogs need a single-threaded apartment.
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length != 3 && args.Length != 5)
            {
                Console.Error.WriteLine("Usage: mono PckgHlpExample.exe <folder> <package> <target folder> [<help page> <language code>]");
                return 2;
            }

            // args[1] is both the package that Create writes and the one Open reads, and && skips
            // Open when Create failed.
            bool worked = Run(args[0], args[1], PackageProcessingType.Create) && Run(args[1], args[2], PackageProcessingType.Open);
            if (worked && args.Length == 5)
            {
                try
                {
                    PckgWorker.ShowHelp(args[3], args[4], true, null);
                    Console.WriteLine("Help shown: " + args[3] + " (" + args[4] + ")");
                }
                catch (Exception exc)
                {
                    Console.WriteLine("Help failed: " + exc.Message);
                    return 1;
                }
            }
            return worked ? 0 : 1;
        }

        private static bool Run(string source, string destination, PackageProcessingType processingType)
        {
            using (PckgHlpProgressForm progressForm = new PckgHlpProgressForm(source, destination, processingType))
            {
                // ShowDialog blocks until the dialog closes after its work ends; a failure is kept
                // in ExceptionThrown instead of being thrown.
                progressForm.ShowDialog();
                Exception thrown = progressForm.ExceptionThrown;
                Console.WriteLine(processingType + " " + source + " -> " + destination + ": " + (thrown == null ? "done" : "failed: " + thrown.Message));
                return thrown == null;
            }
        }
    }
}
