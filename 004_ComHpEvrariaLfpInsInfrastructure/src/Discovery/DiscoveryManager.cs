using System;
using System.Collections.Generic;
using System.Linq;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Services;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Wrappers;
using Makaretu.Dns;

namespace Com.Hp.Evraria.Lfp.Ins.Infrastructure.Discovery
{
    /// <summary>
    /// Discovers IPP printers through multicast DNS and reports each one once.
    /// </summary>
    public class DiscoveryManager : IDiscoveryManager
    {
        /// <summary>
        /// Handlers are stored on the MulticastDns instance, so the event can be raised both there
        /// and by OnMessage below.
        /// </summary>
        private readonly MulticastDns multicastDns;

        /// <summary>
        /// Addresses already reported since the last StartDiscovery, so each printer is reported at
        /// most once per discovery. Every use takes a lock on this set.
        /// </summary>
        private readonly HashSet<string> printersFound = new HashSet<string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="DiscoveryManager"/> class.
        /// </summary>
        public DiscoveryManager(MulticastDns multicastDns)
        {
            this.multicastDns = multicastDns;
        }

        /// <inheritdoc/>
        public event EventHandler<PrinterEventArgs> PrinterDetected
        {
            add { this.multicastDns.printerDetected += value; }
            remove { this.multicastDns.printerDetected -= value; }
        }

        /// <inheritdoc/>
        public HPDiscoveryError StartDiscovery()
        {
            try
            {
                lock (this.printersFound)
                {
                    // Clearing the set lets printers found in an earlier discovery be reported
                    // again.
                    this.printersFound.Clear();
                }

                this.multicastDns.SetMessageCallback(this.OnMessage);
                this.multicastDns.Start();
                return HPDiscoveryError.Success;
            }
            catch (Exception ex)
            {
                HPDIntegratedInstallerLogger.Logger.Error("DiscoveryManager:StartDiscovery() ---> " + ex.Message);
                return HPDiscoveryError.Error;
            }
        }

        /// <inheritdoc/>
        public HPDiscoveryError StopDiscovery()
        {
            try
            {
                this.multicastDns.Stop();
                this.multicastDns.ClearMessageCallback();
                return HPDiscoveryError.Success;
            }
            catch (Exception ex)
            {
                HPDIntegratedInstallerLogger.Logger.Error("DiscoveryManager:StopDiscovery() ---> " + ex.Message);
                return HPDiscoveryError.Error;
            }
        }

        /// <summary>
        /// Turns an mDNS message announcing an IPP service into a detected printer.
        /// </summary>
        private void OnMessage(MessageEventArgs e)
        {
            // Answers and additional records are searched together, because the SRV record and the
            // A and TXT records it refers to may come in either section.
            List<ResourceRecord> records = e.Message.Answers.Concat(e.Message.AdditionalRecords).ToList();
            foreach (SRVRecord service in records.OfType<SRVRecord>().Where(IsIppService))
            {
                // An SRV record whose target has no A record in the same message is skipped. Only
                // IPv4 addresses are matched.
                ARecord address = records.OfType<ARecord>().FirstOrDefault(a => a.Name == service.Target);
                if (address == null)
                {
                    continue;
                }

                lock (this.printersFound)
                {
                    // Add returns false for an address already reported. A printer that announces
                    // both IPP and IPPS, or repeats its announcement, raises one event.
                    if (!this.printersFound.Add(address.Address.ToString()))
                    {
                        continue;
                    }
                }

                // The model is the value after "ty=" in the service's TXT strings, matched in any
                // case. For example, "ty=Model X" gives "Model X". It is empty when no such string
                // exists.
                string model = records.OfType<TXTRecord>().Where(t => t.Name == service.Name)
                    .SelectMany(t => t.Strings).Where(s => s.StartsWith("ty=", StringComparison.OrdinalIgnoreCase))
                    .Select(s => s.Substring(3)).FirstOrDefault() ?? string.Empty;

                // The host name drops the trailing dot of the DNS name, so "printer.local."
                // becomes "printer.local".
                var printer = new PrinterEventArgs
                {
                    Address = address.Address.ToString(),
                    HostName = service.Target.ToString().TrimEnd('.'),
                    Model = model,
                    ConnectionType = ConnectionType.IP,
                    ConnectionStatus = ConnectionStatus.Ready,
                };
                HPDIntegratedInstallerLogger.Logger.Info("DiscoveryManager:OnMessage() ---> Printer found: " + printer.Model + " " + printer.Address);
                this.multicastDns.printerDetected?.Invoke(this, printer);
            }
        }

        private static bool IsIppService(SRVRecord service)
        {
            string name = service.Name.ToString();
            // Accepts plain and TLS IPP service types, in any letter case.
            return name.EndsWith("._ipp._tcp.local", StringComparison.OrdinalIgnoreCase) || name.EndsWith("._ipps._tcp.local", StringComparison.OrdinalIgnoreCase);
        }
    }
}
