/*
 * Reads import/export switches from the command line and passes them to ImpexTool.OnRequest with
 * the verb "select". Main first calls ShowConsole to choose between console mode and silent mode.
 * It then runs one of two validators. Both validators rebuild the shared static formattedArgs
 * array, which Main passes on only after validation succeeds. Console mode prints help, usage or
 * the tool's result message and waits for Enter. Silent mode prints nothing and returns the tool's
 * result code, or -1 for bad input.
 */
using System;
using ImpExLibrary;
using RCImpExConsole.Properties;
using System.Runtime.InteropServices;

namespace RCImpExConsole
{
    class RCImpExConsoleMain
    {

        /// <summary>
        /// Slots by switch: 0 operation, 1 path, 2 processitems, 3 reportpackid, 4 backup. A slot
        /// whose switch was not given stays null.
        /// </summary>
        static object[] formattedArgs;
        private static bool showConsole = true;

        /// <summary>
        /// Win32 call that gives the process a console window; Main ignores its return value.
        /// </summary>
        [DllImport("kernel32.dll")]
        
        static extern bool AllocConsole();

        /// <summary>
        /// In console mode Main always returns 0, whatever the outcome. In silent mode it returns
        /// the tool's result on valid input and -1 otherwise.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
        bool argsValid = false;

            // The mode must be decided before validation, because it selects which validator runs
            // and whether anything is written.
            bool isConsoleActive = ShowConsole(args);
            

            if(!isConsoleActive)
            {
                argsValid = ValidateArgsNoMessages(args);
            }
            else
            {
                // kernel32 is missing off Windows: the shell's console is used there.
                try { AllocConsole(); } catch (Exception) { }
                argsValid = ValidateArguments(args);
            }


            if (argsValid)
            {
                ImpExLibrary.ImpexTool impexTool = new ImpExLibrary.ImpexTool();
                impexTool.isConsole = true;
                // The array keeps its slot order, and slots 3 and 4 are still null when
                // reportpackid or backup was not given.
                int processResult = impexTool.OnRequest(null, "select", formattedArgs);

                if (isConsoleActive)
                {
                    Console.WriteLine();

                    string exitMessage = impexTool.getResultMessage;
                    // The fallback applies only when the message is exactly empty.
                    if (exitMessage == "")
                    {
                        exitMessage = impexTool.getErrorExtInfo();
                    }

                    Console.WriteLine(exitMessage);
                    // Waits for Enter so the console output stays visible before the process
                    // exits.
                    Console.ReadLine();
                }
                else
                {
                    return processResult;
                }
            }
            else
            {
                if (isConsoleActive)
                {

                    // Usage is printed only when something other than a bare "/?" was typed. With
                    // no arguments or "/?" alone, ValidateArguments has already printed the full
                    // help and waited.
                    if (args.Length > 0 && (args.Length > 1 || args[0] != "/?"))
                    {
                        Console.WriteLine("Usage: RCImpExConsole /operation:<id> /path:\"<xmlname.xml>\" /processitems:<itemsid> [/reportpackid:<RPId>]");
                        Console.ReadLine();
                    }
                }
                else
                {
                    return -1;
                }
            }

            // Console mode reaches this line for both valid and invalid input.
            return 0;
 
        }

        private static bool ShowConsole(string[] args)
        {
            Boolean retVal=true;

            // No arguments or a lone "/?" always means console mode, so the help text can be
            // shown.
            if (args.Length == 0 || (args.Length == 1 && args[0] == "/?"))
            {
                retVal = true;
            }
            else
            {
                for(int x = 0;x<args.Length;x++ )
                {
                    // The prefix check is case-insensitive, so "/SILENT:1" also counts. Any
                    // "/silent:1" switches to silent mode, and a later "/silent:0" does not undo
                    // it. The value is compared exactly, so "/silent:01" keeps the console.
                    if (args[x].ToLower().StartsWith("/silent:"))
                    {

                        // 8 is the length of "/silent:", so the slice is just the value.
                        string silentValue = args[x].Substring(8);
                        if (silentValue.Length > 0 && silentValue == "1")
                        {
                            retVal = false;
                        }
                    }
                }
            }

            return retVal;
        }


        /// <summary>
        /// Fills formattedArgs from the switches and prints a resource message for most rejections.
        /// It returns true only when operation, path and processitems are all present and valid.
        /// </summary>
        private static bool ValidateArguments(string[] args)
        {
            if (args.Length == 0 || (args.Length == 1 && args[0] == "/?"))
            {
                Console.WriteLine(RCImpExConsole.Properties.Resources.msg1);
                Console.WriteLine("");
                Console.WriteLine(RCImpExConsole.Properties.Resources.msg2);
                Console.WriteLine("");
                Console.WriteLine(RCImpExConsole.Properties.Resources.msg3);
                Console.WriteLine(RCImpExConsole.Properties.Resources.msg4);
                Console.WriteLine("\t\t\t" + RCImpExConsole.Properties.Resources.msg5);
                Console.WriteLine("\t\t\t" + RCImpExConsole.Properties.Resources.msg6);
                Console.WriteLine("  " + RCImpExConsole.Properties.Resources.msg7);
                Console.WriteLine("\t\t\t " + RCImpExConsole.Properties.Resources.msg8);
                Console.WriteLine("  " + RCImpExConsole.Properties.Resources.msg9);
                Console.WriteLine("\t\t\t " + RCImpExConsole.Properties.Resources.msg10);
                Console.WriteLine("\t\t\t " + RCImpExConsole.Properties.Resources.msg11);
                Console.WriteLine("\t\t\t " + RCImpExConsole.Properties.Resources.msg12);
                Console.WriteLine("\t\t\t " + RCImpExConsole.Properties.Resources.msg13);
                Console.WriteLine("");
                // Waits for Enter after the help text; Main then skips the usage line for this
                // case.
                Console.ReadLine();

                return false;
            }
            // The count includes any /silent switch. For example, all five switches plus
            // "/silent:0" make six arguments and are rejected here without a message.
            if (args.Length < 3 || args.Length > 5)
            {
                return false;
            }

            // 0 = operation 
            // 1 = path string
            // 2 = itemid bit 
            // 3 = reportpack id
            // 4 = backup
            formattedArgs = new object[5];

            // Each switch is accepted once, because the slot-null test sends a repeat to the final
            // else. For example, "/operation:1 /operation:2" fails on the second switch.
            for (int x = 0; x < args.Length; x++)
            {
                // The prefix is lowered for matching, but the value after its 11 characters is
                // kept as typed and must be exactly "1" or "2".
                if (args[x].ToLower().StartsWith("/operation:") && formattedArgs[0] == null)
                {
                    formattedArgs[0] = args[x].Substring(11);
                    if (formattedArgs[0].ToString() != "1" && formattedArgs[0].ToString() != "2")
                    {
                        Console.WriteLine(RCImpExConsole.Properties.Resources.errorInvalidOp);
                        return false;
                    }
                }
                else if (args[x].ToLower().StartsWith("/path:") && formattedArgs[1] == null)
                {
                    // For the quoted form, `/path:"a.xml"` is 13 characters long, and Substring(7,
                    // 5) yields a.xml. An opening quote without a closing one fails without a
                    // message.
                    if (args[x].ToLower().StartsWith("/path:" + "\""))
                    {
                        if (args[x].EndsWith("\""))
                        {
                            formattedArgs[1] = args[x].Substring(7, args[x].Length - 8);
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // The unquoted form keeps everything after the 6-character prefix in its
                        // original case.
                        formattedArgs[1] = args[x].Substring(6);
                    }
                    // "/path:" with nothing after it, or `/path:""`, gives an empty path and is
                    // rejected.
                    if (formattedArgs[1].ToString().Length == 0)
                    {
                        Console.WriteLine(RCImpExConsole.Properties.Resources.errorNoFile);
                        return false;
                    }
                }
                else if (args[x].ToLower().StartsWith("/processitems:") && formattedArgs[2] == null)
                {
                    // 14 is the length of "/processitems:"; only "1", "2" or "3" pass.
                    formattedArgs[2] = args[x].Substring(14);
                    if (formattedArgs[2].ToString() != "1" && formattedArgs[2].ToString() != "2" && formattedArgs[2].ToString() != "3")
                    {
                        Console.WriteLine(RCImpExConsole.Properties.Resources.errorInvalidProc);
                        return false;
                    }
                }
                else if (args[x].ToLower().StartsWith("/reportpackid:") && formattedArgs[3] == null)
                {
                    // Any non-empty text after the 14-character prefix is accepted as the report
                    // pack id.
                    formattedArgs[3] = args[x].Substring(14);
                    if (formattedArgs[3].ToString().Length == 0)
                    {
                        Console.WriteLine(RCImpExConsole.Properties.Resources.errorNoFile);
                        return false;
                    }
                }
                else if (args[x].ToLower().StartsWith("/backup:") && formattedArgs[4] == null)
                {

                    // The value after "/backup:" must be exactly "0" or "1".
                    formattedArgs[4] = args[x].Substring(8);

                    if (formattedArgs[4].ToString() != "0" && formattedArgs[4].ToString() != "1")
                    {
                        Console.WriteLine(RCImpExConsole.Properties.Resources.errorNoFile);
                        return false;
                    }
                }
                else if (args[x].ToLower().StartsWith("/silent:"))
                {
                    // Already read by ShowConsole.
                }
                else
                {
                    // Any unrecognised argument fails the whole validation. An early return leaves
                    // formattedArgs partly filled, but Main reads it only after success.
                    return false;
                }
            }
            // operation, path and processitems are required.
            return formattedArgs[0] != null && formattedArgs[1] != null && formattedArgs[2] != null;
        }

        /// <summary>
        /// Applies the same rules as ValidateArguments but writes nothing and never waits for
        /// input. A help request simply returns false, so a silent Main returns -1.
        /// </summary>
        private static bool ValidateArgsNoMessages(string[] args)
        {
            // In practice ShowConsole forces console mode for this case, so it is not normally
            // reached through Main.
            if (args.Length == 0 || (args.Length == 1 && args[0] == "/?"))
            {
                return false;
            }
            if (args.Length < 3 || args.Length > 5)
            {
                return false;
            }

            // 0 = operation 
            // 1 = path string
            // 2 = itemid bit 
            // 3 = reportpack id
            // 4 = backup
            formattedArgs = new object[5];

            for (int x = 0; x < args.Length; x++)
            {
                if (args[x].ToLower().StartsWith("/operation:") && formattedArgs[0] == null)
                {
                    formattedArgs[0] = args[x].Substring(11);
                    if (formattedArgs[0].ToString() != "1" && formattedArgs[0].ToString() != "2")
                    {
                        return false;
                    }
                }
                else if (args[x].ToLower().StartsWith("/path:") && formattedArgs[1] == null)
                {
                    if (args[x].ToLower().StartsWith("/path:" + "\""))
                    {
                        if (args[x].EndsWith("\""))
                        {
                            formattedArgs[1] = args[x].Substring(7, args[x].Length - 8);
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        formattedArgs[1] = args[x].Substring(6);
                    }
                    if (formattedArgs[1].ToString().Length == 0)
                    {
                        return false;
                    }
                }
                else if (args[x].ToLower().StartsWith("/processitems:") && formattedArgs[2] == null)
                {
                    formattedArgs[2] = args[x].Substring(14);
                    if (formattedArgs[2].ToString() != "1" && formattedArgs[2].ToString() != "2" && formattedArgs[2].ToString() != "3")
                    {
                        return false;
                    }
                }
                else if (args[x].ToLower().StartsWith("/reportpackid:") && formattedArgs[3] == null)
                {
                    formattedArgs[3] = args[x].Substring(14);
                    if (formattedArgs[3].ToString().Length == 0)
                    {
                        return false;
                    }
                }
                else if (args[x].ToLower().StartsWith("/backup:") && formattedArgs[4] == null)
                {

                    formattedArgs[4] = args[x].Substring(8);

                    if (formattedArgs[4].ToString() != "0" && formattedArgs[4].ToString() != "1")
                    {
                        return false;
                    }
                }
                else if (args[x].ToLower().StartsWith("/silent:"))
                {
                    // Already read by ShowConsole.
                }
                else
                {
                    return false;
                }
            }
            // As in the console validator, operation, path and processitems are required, while
            // reportpackid and backup may stay null.
            return formattedArgs[0] != null && formattedArgs[1] != null && formattedArgs[2] != null;
        }
    }
}
