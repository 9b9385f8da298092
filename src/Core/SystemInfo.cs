/*
 * A plain value type carrying one process's id, name, counts, memory and CPU ticks.
 */
using System.Security.Principal;      
using System.Windows;

namespace Rendara.Core
{
    public struct ProcInfo
    {
        public int Pid;
        public string Name;
        public int Handles;
        public long WorkingSet;
        public long CpuTicks;
        public int Threads;
    }
}
