// Stand-in for the engineering host program (not the real host): loads the object type plug-in,
// hands it the kernel of a project file and, on a command, runs the plug-in's part of the host.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.PCM.ObjectTypes.FI;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.Utility.Logging;
using PCMHost;

namespace ExampleHost
{
    public static class Program
    {
        private const string Usage =
            "ExampleHost <project file> open | props <object> | verbs <object> | docverbs <object>\n" +
            "            | run <object> <verb> | doc <object> <document> | typedata <object> | transaction <object>";

        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine(Usage);
                return 2;
            }
            PCMToolMessage.Posted += message => Console.WriteLine("[" + message.Category + "] " + message.Text);

            // The host's data folder lies beside the project file; what the host starts gets it as PCMDATADIR.
            string dataLocation = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(args[0])), "PCMData");
            Directory.CreateDirectory(dataLocation);
            TigerObject tiger = new TigerObject();
            Kernel kernel = Kernel.Load(args[0], dataLocation, new IPCMObjectType_v3[] { tiger });
            tiger.Initialize(kernel);
            NavigatorObject nso = args.Length > 2 ? kernel.Find(args[2]) : null;

            switch (args[1])
            {
                case "open":
                    tiger.ProjectOpen("localhost", Path.GetFileNameWithoutExtension(args[0]), kernel.Root.GuidValue, HookPhase.After);
                    foreach (NavigatorObject o in kernel.AllObjects())
                        Console.WriteLine(o.Caption + " (" + o.PCMObjectType.Name + "): CRWOngoing=" + o.GetPropertyValue("CRWOngoing") + " ConPackRevision=" + o.GetPropertyValue("ConPackRevision"));
                    break;
                case "props":
                    object propertySet = nso.PCMObjectType.CreatePropertySet();
                    foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(propertySet))
                        Console.WriteLine(property.Category + " / " + property.DisplayName + " = " + nso.GetPropertyValue(property.Name));
                    break;
                case "verbs":
                    foreach (PCMVerb verb in nso.PCMObjectType.GetVerbs(nso).Values)
                        Console.WriteLine(verb.Caption);
                    break;
                case "docverbs":
                    foreach (PCMDocumentVerb verb in tiger.GetDocumentVerbs(nso))
                        Console.WriteLine(verb.Caption + ": " + verb.Path);
                    break;
                case "run":
                    nso.PCMObjectType.GetVerbs(nso).Values.First(v => v.Caption == args[3]).Invoke(nso);
                    break;
                case "doc":
                    Process process = StartDocument(tiger.GetDocumentVerbs(nso).First(v => v.Caption == args[3]), dataLocation);
                    if (process != null)
                        process.WaitForExit();
                    break;
                case "typedata":
                    Console.WriteLine(tiger.GetCDSTypeData(nso).GetType().Name);
                    break;
                case "transaction":
                    Console.WriteLine(tiger.GetTransactionDispatcher(nso).GetType().FullName);
                    Console.WriteLine(tiger.GetIEDUMDispatcher().GetType().FullName);
                    Console.WriteLine(tiger.GetIEDUMTypeDataBroker().GetType().FullName);
                    break;
                default:
                    Console.WriteLine(Usage);
                    return 2;
            }
            return 0;
        }

        /// <summary>
        /// Starts a document verb: the program or file before '?', with the arguments after it.
        /// </summary>
        public static Process StartDocument(PCMDocumentVerb verb, string dataLocation)
        {
            string[] parts = verb.Path.Split(new char[] { '?' }, 2);
            ProcessStartInfo startInfo = new ProcessStartInfo(parts[0], parts.Length > 1 ? parts[1] : "");
            startInfo.UseShellExecute = false;
            startInfo.EnvironmentVariables["PCMDATADIR"] = dataLocation;
            return Process.Start(startInfo);
        }
    }
}
