/*
 * Turns command-line arguments into a ParameterParser that holds launch options. Each argument is
 * split on spaces, and every token is checked in turn. A token the validator accepts as a printer
 * address is stored and minimises the main view. The tokens -s, -show and -uninstall set their
 * modes, but each only for certain counts of top-level arguments. Any other token clears Silent
 * and stops the scan of that argument's remaining tokens.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Services;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Utilities;

namespace Com.Hp.Evraria.Lfp.Ins.Presentation
{
    public class ParameterParser
    {

        /// <summary>
        /// Protected, so outside derived types, instances come only from ParseParameters. The
        /// strings start empty and the view starts Normal, so options that never match leave usable
        /// defaults.
        /// </summary>
        protected ParameterParser()
        {
            TabName = string.Empty;
            QueueName = string.Empty;
            PrinterAddress = string.Empty;
            MainViewState = WindowState.Normal;
        }

        public string TabName { get; set; }

        public string QueueName { get; set; }

        public bool CloseMonitor { get; set; }

        public bool Delay { get; set; }

        public bool Job { get; set; }

        public bool Uninstall { get; set; }

        public bool Silent { get; set; }

        public bool Show { get; set; }

        public WindowState MainViewState { get; set; }

        public string PrinterAddress { get; set; }

        #region Parameter Parser Methods

        /// <summary>
        /// A null args returns the defaults. The count checks use args.Length, the number of
        /// top-level arguments, not the number of tokens. For example, a single argument "A -s" (A
        /// being an address token) has length 1, so "-s" falls to the error branch, while the two
        /// arguments "A" and "-s" have length 2 and set Silent.
        /// </summary>
        public static ParameterParser ParseParameters(string[] args)
        {
            ParameterParser parserResults = new ParameterParser();

            if (args != null)
            {
                // Counts tokens across all arguments, so logged indexes run 1, 2, 3 through the
                // whole command line rather than restarting per argument.
                int idx = 0;
                foreach (string arg in args)
                {
                    var splitMultiParameters = arg.Split(' ');
                    foreach (var item in splitMultiParameters)
                    {
                        string parameter = item.Trim();
                        idx++;

                        HPDIntegratedInstallerLogger.Logger.Debug("ParseParameters() ---> Parameter[" + idx.ToString() + "] = " + parameter);

                        // The address test runs first, so a token recognised as an address never
                        // reaches option matching.
                        if (HPDesignjetUtilityValidator.ValidateAddress(parameter) != HPAddressTypeValidator.Undefined)
                        {
                            // Parameter contains the printer address
                            parserResults.PrinterAddress = parameter;
                            parserResults.MainViewState = WindowState.Minimized;

                            HPDIntegratedInstallerLogger.Logger.Debug("ParseParameters() ---> Printer address detected: " + parserResults.PrinterAddress);
                        }
                        else if (string.Compare(parameter, "-s", StringComparison.OrdinalIgnoreCase) == 0 && args.Length > 1 && args.Length <= 3)
                        {
                            parserResults.Silent = true;
                            HPDIntegratedInstallerLogger.Logger.Debug("ParseParameters() ---> Silent mode detected.");
                        }
                        else if (string.Compare(parameter, "-show", StringComparison.OrdinalIgnoreCase) == 0 && args.Length == 3)
                        {
                            parserResults.Show = true;
                            HPDIntegratedInstallerLogger.Logger.Debug("ParseParameters() ---> Silent show mode detected.");
                            // Exits only the inner token loop; the outer loop still moves on to
                            // the next argument.
                            break;
                        }
                        else if (string.Compare(parameter, "-uninstall", StringComparison.OrdinalIgnoreCase) == 0 && !parserResults.Silent && args.Length == 1)
                        {
                            parserResults.Uninstall = true;
                            parserResults.MainViewState = WindowState.Minimized;
                            HPDIntegratedInstallerLogger.Logger.Debug("ParseParameters() ---> Uninstall mode detected.");
                            break;
                        }
                        else
                        {
                            // An unrecognised token after -s turns silent mode back off, while
                            // Show, Uninstall or an address that were already set stay set.
                            parserResults.Silent = false;
                            HPDIntegratedInstallerLogger.Logger.Debug("ParseParameters() ---> Error in parameter[" + idx.ToString() + "] = " + parameter);
                            break;
                        }
                    }
                }
            }

            return parserResults;
        }

        #endregion
    }
}
