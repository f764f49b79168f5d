/*
 * Builds name lookups once, in the static constructor, from both workload registries, and resolves
 * workload types by display name or by key name. A key name that is not registered exactly but has
 * the shape base, separator, device suffix is turned into a device-specific OpenCL workload built
 * from the matching off entry.
 */
using System;
using System.Collections.Generic;

namespace Minotec.BenchmarkUtility
{
    public class WorkloadSetTypeUtil
    {
        private static readonly Dictionary<string, WorkloadSetType> byUiName = new Dictionary<string, WorkloadSetType>();
        private static readonly Dictionary<string, WorkloadSetType> byName = new Dictionary<string, WorkloadSetType>();

        private static readonly Dictionary<string, WorkloadSetTypeOpenClOff> byOpenClNameBase =
            new Dictionary<string, WorkloadSetTypeOpenClOff>();

        /// <summary>
        /// Uses indexer assignment, so a repeated key overwrites instead of throwing. OpenClOff
        /// entries are added after the WorkloadSetTypeEnum ones, so they would win a clash.
        /// </summary>
        static WorkloadSetTypeUtil()
        {
            foreach (WorkloadSetType item in WorkloadSetTypeEnum.GetAll())
            {
                byUiName[item.UiName] = item;
            }

            foreach (WorkloadSetType item in WorkloadSetTypeOpenClOff.GetAll())
            {
                byUiName[item.UiName] = item;
            }



            foreach (WorkloadSetType item in WorkloadSetTypeEnum.GetAll())
            {
                byName[item.Name] = item;
            }

            foreach (WorkloadSetTypeOpenClOff item in WorkloadSetTypeOpenClOff.GetAll())
            {
                byName[item.Name] = item;
                byOpenClNameBase[item.NameBase] = item;
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for a display name that is not registered.
        /// </summary>
        public static WorkloadSetType GetByUiName(String uiName)
        {
            return byUiName[uiName];
        }

        public static WorkloadSetType GetByName(String name)
        {
            if (byName.ContainsKey(name))
                return byName[name];

            // allow OpenCL product line to use OpenCL dummy test results
            int separator = name.IndexOf(WorkloadSetTypeOpenClOff.XML_SEPARATOR);
            // Splits at the first separator. A name with no separator, or one that starts with it
            // (index 0), skips the fallback. For example, "Pcm8OpenCLVideoChat_x" gives base
            // "Pcm8OpenCLVideoChat" and suffix "x". An exact "..._off" name has already matched
            // above.
            if (separator > 0)
            {
                string nameBase = name.Substring(0, separator);
                string nameSuffix = name.Substring(separator + 1);
                if (byOpenClNameBase.ContainsKey(nameBase))
                {
                    WorkloadSetTypeOpenClOff w = byOpenClNameBase[nameBase];
                    string openClDeviceId = WorkloadSetTypeOpenClDeviceId.ConvertDeviceIdFromXml(nameSuffix);
                    return WorkloadSetTypeOpenClDeviceId.MakeWorkloadSetTypeOpenCl(w, openClDeviceId);
                }
            }

            throw new ArgumentException("Unknown workload set name: " + name);
        }
    }
}
