// Stands in for the Windows print system's System.Printing: only the members the installer calls.
// The queues are the stand-in print system's, kept by stubs/windows/powershell.exe in
// $LFP_PRINT_SYSTEM/queues/<queue name>/ (files "port" with the port name, "driver" with the driver
// name, "location" optional).
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Printing
{
    public abstract class PrintSystemObject : IDisposable
    {
        public virtual string Name { get; internal set; }

        /// <summary>
        /// Dispose does nothing here, whereas in System.Printing it releases the object's
        /// print-system resources.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class PrintServer : PrintSystemObject
    {
        public PrintQueueCollection GetPrintQueues()
        {
            string folder = Path.Combine(Environment.GetEnvironmentVariable("LFP_PRINT_SYSTEM") ?? ".", "queues");
            var queues = Directory.Exists(folder) ? Directory.GetDirectories(folder) : new string[0];
            return new PrintQueueCollection(queues.Select(q => new PrintQueue(q)).ToList());
        }
    }

    public sealed class LocalPrintServer : PrintServer
    {
        public LocalPrintServer()
        {
            Name = Environment.MachineName;
        }
    }

    public sealed class PrintPort : PrintSystemObject
    {
        internal PrintPort(string name)
        {
            Name = name;
        }
    }

    public sealed class PrintDriver : PrintSystemObject
    {
        internal PrintDriver(string name)
        {
            Name = name;
        }
    }

    public class PrintQueue : PrintSystemObject
    {
        internal PrintQueue(string folder)
        {
            Name = Path.GetFileName(folder);
            QueuePort = new PrintPort(Read(folder, "port"));
            Location = Read(folder, "location");
            QueueDriver = new PrintDriver(Read(folder, "driver"));
        }

        public virtual string Location { get; }

        public virtual PrintPort QueuePort { get; }

        public virtual PrintDriver QueueDriver { get; }

        private static string Read(string folder, string file)
        {
            string path = Path.Combine(folder, file);
            return File.Exists(path) ? File.ReadAllText(path).Trim() : string.Empty;
        }
    }

    public class PrintQueueCollection : IEnumerable<PrintQueue>, IDisposable
    {
        private readonly List<PrintQueue> queues;

        internal PrintQueueCollection(List<PrintQueue> queues)
        {
            this.queues = queues;
        }

        public virtual IEnumerator<PrintQueue> GetEnumerator() => queues.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Dispose()
        {
        }
    }
}
