/*
 * Starts a workload content either in a broker simulator or in a broker server. The choice depends
 * on a "--emulate=" command-line argument whose value is a file path, and the simulator receives
 * that file's text as its settings. The threaded variant makes the same choice and reads the file
 * on the calling thread. It then calls Start on a thread-pool thread and returns at once.
 */
using System;
using System.IO;
using System.Threading;

namespace Minotec.BenchmarkUtility
{
    public class WorkloadTool
    {
        public static void RunWorkloadContent(IWorkloadContent content)
        {
            string emulateParameter = FindEmulateParameter();
            if (emulateParameter != null)
            {
                IWorkloadBrokerSimulator wbs = BenchmarkUtilityFactory.CreateWorkloadBrokerSimulator();
                string settings = File.ReadAllText(emulateParameter);
                wbs.Start(content, settings);

            }
            else
            {
                IWorkloadBrokerServer wbs = BenchmarkUtilityFactory.CreateWorkloadBrokerServer();
                wbs.Start(content);
            }
        }

        public static void RunWorkloadContentThreaded(IWorkloadContent content)
        {
            string emulateParameter = FindEmulateParameter();
            if (emulateParameter != null)
            {
                IWorkloadBrokerSimulator wbs = BenchmarkUtilityFactory.CreateWorkloadBrokerSimulator();
                // A missing or unreadable settings file throws here on the caller's thread, before
                // any work is queued.
                string settings = File.ReadAllText(emulateParameter);

                ThreadPool.QueueUserWorkItem(
                    delegate
                    {
                        wbs.Start(content, settings);
                    }
                );
            }
            else
            {
                IWorkloadBrokerServer wbs = BenchmarkUtilityFactory.CreateWorkloadBrokerServer();
                ThreadPool.QueueUserWorkItem(
                    delegate
                    {
                        wbs.Start(content);
                    }
                );
            }
        }

        private static string FindEmulateParameter()
        {
            string[] args = Environment.GetCommandLineArgs();
            foreach (string s in args)
            {
                // The first matching argument wins, so "--emulate=sim.xml" returns "sim.xml". The
                // prefix match is case-sensitive.
                if (s.StartsWith("--emulate="))
                {
                    return s.Substring("--emulate=".Length);
                }
            }
            return null;
        }
    }
}
