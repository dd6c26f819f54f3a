/*
 * Runs the wizard as a state machine. CurrentStep decides what Next does, GoTo pushes the page
 * being left onto a history stack, and Back pops it. Each step has a first-installation variant
 * and a maintenance variant, and Step picks between them by the concrete type. Detected printers
 * are marshalled to the UI dispatcher. Choosing a printer builds Components, and installing saves
 * the selection and runs InstallationManager on a background task whose continuation sets ExitCode
 * and ResultMessage on the UI thread. InitializeObject must run before anything reads Navigation
 * or Parameters.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Discovery;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Services;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Utilities;
using Com.Hp.Evraria.Lfp.Ins.Model.AppSettings;
using Com.Hp.Evraria.Lfp.Ins.Model.Enumerators;
using Com.Hp.Evraria.Lfp.Ins.Presentation.Enumerators;
using Com.Hp.Evraria.Lfp.Ins.Presentation.Installation;
using Com.Hp.Evraria.Lfp.Ins.Presentation.Interfaces;
using Com.Hp.Evraria.Lfp.Ins.Presentation.Properties;

namespace Com.Hp.Evraria.Lfp.Ins.Presentation.ViewModels
{
    /// <summary>
    /// The steps that the wizards share: discovering the printer, choosing the connection, the
    /// installation type and the components, installing them and showing the result. The window
    /// shows CurrentPage, one of the controller's pages, and calls Next, Back and Cancel.
    /// </summary>
    public abstract class WizardInstallationBase : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Used only in silent runs: if the wizard is still on a discovery step after 60 seconds,
        /// the program ends as failed.
        /// </summary>
        private const int SilentDiscoveryTimeoutSeconds = 60;
        /// <summary>
        /// Step and page pairs that have been left, newest on top; Back restores exactly the pair
        /// that was pushed.
        /// </summary>
        private readonly Stack<KeyValuePair<HPDIIStepWizard, UserControl>> history = new Stack<KeyValuePair<HPDIIStepWizard, UserControl>>();
        private HPDIIStepWizard currentStep;
        private UserControl currentPage;
        private PrinterEventArgs selectedPrinter;
        private bool isBusy;
        private string resultMessage;

        protected WizardInstallationBase(IDiscoveryManager discoveryManager)
        {
            DiscoveryManager = discoveryManager;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<PrinterEventArgs> Printers { get; } = new ObservableCollection<PrinterEventArgs>();

        public ObservableCollection<InstallConfigurationBase> Components { get; } = new ObservableCollection<InstallConfigurationBase>();

        public IList<string> SupportedModels => ConfigManager.ConfigData.SupportedSKUsList;

        public PrinterEventArgs SelectedPrinter
        {
            get { return selectedPrinter; }
            set { selectedPrinter = value; OnPropertyChanged(nameof(SelectedPrinter)); }
        }

        /// <summary>
        /// The address typed on the not-found page, or given on the command line.
        /// </summary>
        public string ManualAddress { get; set; }

        public string ManualModel { get; set; }

        public bool IsUsbPrinter { get; set; }

        /// <summary>
        /// Inverse view of IsUsbPrinter, so two radio buttons can bind to one stored flag.
        /// </summary>
        public bool IsNetworkPrinter
        {
            get { return !IsUsbPrinter; }
            set { IsUsbPrinter = !value; }
        }

        /// <summary>
        /// False when no printer is chosen or its model has no SKU, since a null result does not
        /// equal true.
        /// </summary>
        public bool IsUsbSupported => InstallationComponents.FindSku(SelectedPrinter?.Model)?.UsbSupported == true;

        public bool IsCustomInstallation { get; set; }

        public bool IsEasyInstallation
        {
            get { return !IsCustomInstallation; }
            set { IsCustomInstallation = !value; }
        }

        /// <summary>
        /// Computed on each read from the selected components, e.g. 120.5 MB and 30 MB selected
        /// give 150.5.
        /// </summary>
        public double SpaceRequiredMB => Components.Where(x => x.IsSelected).Sum(x => x.SizeMB);

        public HPDIIStepWizard CurrentStep => currentStep;

        public UserControl CurrentPage => currentPage;

        /// <summary>
        /// Back is blocked while busy, so the progress page cannot be left during processing.
        /// </summary>
        public bool CanGoBack => history.Count > 0 && !IsBusy;

        public bool IsBusy
        {
            get { return isBusy; }
            // CanGoBack depends on IsBusy, so both changes are announced.
            set { isBusy = value; OnPropertyChanged(nameof(IsBusy)); OnPropertyChanged(nameof(CanGoBack)); }
        }

        public string ResultMessage
        {
            get { return resultMessage; }
            set { resultMessage = value; OnPropertyChanged(nameof(ResultMessage)); }
        }

        /// <summary>
        /// Close passes it to Application.Shutdown; it is set by a cancel, by the silent timeout,
        /// or from the processed components.
        /// </summary>
        public HPDIIExitCodeType ExitCode { get; protected set; }

        protected IDiscoveryManager DiscoveryManager { get; }

        protected INavigationController Navigation { get; private set; }

        protected InstallationManager InstallationManager { get; } = new InstallationManager();

        protected ParameterParser Parameters => Navigation.ParameterParser;

        protected abstract HPDIIOwnerVM Owner { get; }

        /// <summary>
        /// The single type test that selects maintenance steps; every other wizard gets the
        /// first-installation steps.
        /// </summary>
        protected bool IsMaintenance => this is WizardMaintenanceInstallationVM;

        /// <summary>
        /// Called by the controller once its pages exist; the wizard opens on its first page.
        /// </summary>
        public void InitializeObject(INavigationController navigationController)
        {
            // Must be set first, because GoTo reads pages from it and Start reads Parameters
            // through it.
            Navigation = navigationController;
            DiscoveryManager.PrinterDetected += OnPrinterDetected;
            GoTo(HPDIIStepWizard.WelcomeStep1, Navigation.WelcomePage);
            // A repeated call would have pushed the earlier page, so history is emptied to leave
            // the welcome page at the bottom.
            history.Clear();
            Start();
        }

        /// <summary>
        /// The controller disposes the view model when its window closes; the discovery is stopped
        /// by App when the program ends.
        /// </summary>
        public void Dispose()
        {
        }

        public virtual void Next()
        {
            // Steps not listed here, such as the welcome and progress steps, do nothing; a
            // subclass handles the welcome step in its own override.
            switch (CurrentStep)
            {
                case HPDIIStepWizard.FIDiscoveryPrintersStep1:
                case HPDIIStepWizard.MIDiscoveryPrintersStep1:
                    // With no printer picked from the list, the manual-entry page follows.
                    if (SelectedPrinter == null)
                    {
                        GoTo(Step(HPDIIStepWizard.FIDiscoveryNotFound, HPDIIStepWizard.MIDiscoveryNotFound), Navigation.DiscoveryNotFoundPage);
                    }
                    else
                    {
                        ChoosePrinter(SelectedPrinter);
                    }

                    break;
                case HPDIIStepWizard.FIDiscoveryNotFound:
                case HPDIIStepWizard.MIDiscoveryNotFound:
                    // An address the validator recognizes and a model are both needed; otherwise
                    // the warning shows and the step stays.
                    if (HPDesignjetUtilityValidator.ValidateAddress(ManualAddress) == HPAddressTypeValidator.Undefined || string.IsNullOrEmpty(ManualModel))
                    {
                        Advice(Resources.litDiscoveryPrinterNotFoundDescription, HPDIIMessageBoxType.Warning);
                    }
                    else
                    {
                        // A typed printer is treated as a network printer, and its address also
                        // serves as its host name.
                        ChoosePrinter(new PrinterEventArgs { Address = ManualAddress, HostName = ManualAddress, Model = ManualModel, ConnectionType = ConnectionType.IP });
                    }

                    break;
                case HPDIIStepWizard.FISelectConnectionTypeStep1:
                case HPDIIStepWizard.MISelectConnectionTypeStep1:
                    GoTo(Step(HPDIIStepWizard.FISelectInstallationTypeStep1, HPDIIStepWizard.MISelectInstallationTypeStep1), Navigation.SelectInstallationTypePage);
                    break;
                case HPDIIStepWizard.FISelectInstallationTypeStep1:
                case HPDIIStepWizard.MISelectInstallationTypeStep1:
                    // Easy installation skips the component page and installs the selection made
                    // in ChoosePrinter.
                    if (IsCustomInstallation)
                    {
                        GoTo(Step(HPDIIStepWizard.FIComponentsToInstallStep1, HPDIIStepWizard.MIComponentsToInstallStep1), Navigation.ComponentsToInstallPage);
                    }
                    else
                    {
                        Install();
                    }

                    break;
                case HPDIIStepWizard.FIComponentsToInstallStep1:
                case HPDIIStepWizard.MIComponentsToInstallStep1:
                    Install();
                    break;
                case HPDIIStepWizard.FIFinishedInstallationStep1:
                case HPDIIStepWizard.MIFinishedInstallationStep1:
                    GoTo(Step(HPDIIStepWizard.FIFinishedStep, HPDIIStepWizard.MIFinishedStep), Navigation.FinishedPage);
                    // Emptied after the result page is pushed, so Back cannot return to the
                    // installation pages.
                    history.Clear();
                    break;
                case HPDIIStepWizard.FIFinishedStep:
                case HPDIIStepWizard.MIFinishedStep:
                    // Ends with the ExitCode that was set when processing finished.
                    Close();
                    break;
            }
        }

        public void Back()
        {
            if (CanGoBack)
            {
                // Pop restores the pair without pushing anything, so going back does not grow the
                // history.
                var previous = history.Pop();
                SetPage(previous.Key, previous.Value);
            }
        }

        /// <summary>
        /// While components are being processed, the ones not yet started are cancelled; otherwise
        /// the wizard closes.
        /// </summary>
        public void Cancel()
        {
            if (IsBusy)
            {
                // A silent run answers yes; processing keeps running, and only components that
                // have not started are marked.
                if (Advice(Resources.litCancellingInformationMessage, HPDIIMessageBoxType.Warning, HPDIIButtonBoxType.YesNo))
                {
                    // Components already running or finished are left as they are.
                    foreach (var component in Components.Where(x => !x.IsProcessInProgress && !x.IsProcessCompleted))
                    {
                        component.IsCancelled = true;
                    }
                }
            }
            else if (Advice(Resources.litCloseInstallationString, HPDIIMessageBoxType.Info, HPDIIButtonBoxType.YesNo))
            {
                // Set before Close, which passes it to Shutdown.
                ExitCode = HPDIIExitCodeType.ProcessWasCanceled;
                Close();
            }
        }

        /// <summary>
        /// Opens the wizard's first step after the welcome page.
        /// </summary>
        protected abstract void Start();

        protected HPDIIStepWizard Step(HPDIIStepWizard firstInstallation, HPDIIStepWizard maintenance)
        {
            return IsMaintenance ? maintenance : firstInstallation;
        }

        protected void GoTo(HPDIIStepWizard step, UserControl page)
        {
            // The very first page has no page before it, so history starts empty.
            if (currentPage != null)
            {
                history.Push(new KeyValuePair<HPDIIStepWizard, UserControl>(currentStep, currentPage));
            }

            SetPage(step, page);
        }

        protected void ClearHistory()
        {
            history.Clear();
            OnPropertyChanged(nameof(CanGoBack));
        }

        /// <summary>
        /// Starts the discovery; a printer whose address or host name is the one given on the
        /// command line is chosen as soon as it is found.
        /// </summary>
        protected void StartDiscovery()
        {
            // The command-line address also prefills the manual-entry page in case nothing is
            // found.
            ManualAddress = Parameters.PrinterAddress;
            // The previous list and selection are cleared so that a rediscovery starts fresh.
            Printers.Clear();
            SelectedPrinter = null;
            GoTo(Step(HPDIIStepWizard.FIDiscoveryPrintersStep1, HPDIIStepWizard.MIDiscoveryPrintersStep1), Navigation.DiscoveryPrintersPage);
            HPDIntegratedInstallerLogger.Logger.Info("WizardInstallationBase:StartDiscovery() ---> " + DiscoveryManager.StartDiscovery());
            if (Parameters.Silent)
            {
                // A silent run waits a bounded time for the given printer, then ends as failed.
                var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(SilentDiscoveryTimeoutSeconds) };
                // Fires once, because it stops itself, on the dispatcher thread; if a printer was
                // chosen and the step moved on, it does nothing.
                timer.Tick += (sender, e) =>
                {
                    timer.Stop();
                    if (CurrentStep == HPDIIStepWizard.FIDiscoveryPrintersStep1 || CurrentStep == HPDIIStepWizard.MIDiscoveryPrintersStep1)
                    {
                        HPDIntegratedInstallerLogger.Logger.Error("WizardInstallationBase:StartDiscovery() ---> The printer " + Parameters.PrinterAddress + " was not found.");
                        ExitCode = HPDIIExitCodeType.AllComponentsFailed;
                        Close();
                    }
                };
                timer.Start();
            }
        }

        /// <summary>
        /// Runs the components in the background, drivers first, and shows the result.
        /// </summary>
        protected void RunComponents(Func<List<InstallConfigurationBase>, HPDIIProcessError> process, HPDIIStepWizard progressStep, UserControl progressPage, Action<List<InstallConfigurationBase>> finished)
        {
            // Snapshot of the selection with drivers before apps; OrderBy is stable, so configured
            // order is kept within each group. The same list later feeds the exit code and the
            // summary.
            var selected = Components.Where(x => x.IsSelected).OrderBy(x => x.IsDriver ? 0 : 1).ToList();
            IsBusy = true;
            GoTo(progressStep, progressPage);
            // Cleared after GoTo pushed the page just left, so the progress page has no way back.
            ClearHistory();
            // The process runs on a thread-pool thread, and the continuation runs on the context
            // captured here, so this must be called from the UI thread.
            Task.Run(() => process(selected)).ContinueWith(
                task =>
                {
                    IsBusy = false;
                    // A faulted task is logged and the result is still taken from the component
                    // flags, so an exception from the process does not stop the wizard.
                    HPDIntegratedInstallerLogger.Logger.Info("WizardInstallationBase:RunComponents() ---> " + (task.IsFaulted ? task.Exception.ToString() : task.Result.ToString()));
                    ExitCode = ExitCodeOf(selected);
                    ResultMessage = Summary(selected);
                    if (Parameters.Silent)
                    {
                        Close();
                    }
                    else
                    {
                        finished(selected);
                    }
                },
                TaskScheduler.FromCurrentSynchronizationContext());
        }

        protected bool Advice(string message, HPDIIMessageBoxType type, HPDIIButtonBoxType buttons = HPDIIButtonBoxType.Ok)
        {
            // A silent run asks nothing and takes the default answer.
            return Parameters.Silent || Navigation.AdviceMessageBox(message, Resources.litInstallerTitle, type, buttons, Owner);
        }

        /// <summary>
        /// Ends the program, with the result as its exit code.
        /// </summary>
        protected void Close()
        {
            Application.Current.Shutdown((int)ExitCode);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private static HPDIIExitCodeType ExitCodeOf(List<InstallConfigurationBase> components)
        {
            // A downgrade counts as a failure.
            int failed = components.Count(x => x.IsFailed || x.IsDowngrade);
            bool cancelled = components.Any(x => x.IsCancelled || x.IsCanceledByInstallation);
            // Of three components, one failed and one cancelled gives the combined code; one
            // failed with none cancelled gives OneOrMoreComponentsFailed; three failed gives
            // AllComponentsFailed; an empty list gives EverythingWasOk.
            if (failed > 0 && cancelled)
            {
                return HPDIIExitCodeType.OneOrMoreComponentsFailedAndProcessWasCanceled;
            }

            if (cancelled)
            {
                return HPDIIExitCodeType.ProcessWasCanceled;
            }

            return failed == 0 ? HPDIIExitCodeType.EverythingWasOk : failed == components.Count ? HPDIIExitCodeType.AllComponentsFailed : HPDIIExitCodeType.OneOrMoreComponentsFailed;
        }

        private static string Summary(List<InstallConfigurationBase> components)
        {
            // One line per component, and the first matching state wins: user cancel, installation
            // cancel, ready, otherwise failed. So a component that never became ready reads as
            // failed.
            return string.Join(Environment.NewLine, components.Select(x => x.DisplayName + ": " +
                (x.IsCancelled ? Resources.litFeaturesCancelledByUser : x.IsCanceledByInstallation ? Resources.litFeaturesCancelledByInstallation : x.IsReady ? Resources.litCompleted : Resources.litInstallationProcessFailed)));
        }

        private void SetPage(HPDIIStepWizard step, UserControl page)
        {
            currentStep = step;
            currentPage = page;
            OnPropertyChanged(nameof(CurrentStep));
            OnPropertyChanged(nameof(CurrentPage));
            // CanGoBack depends on the history, which GoTo or Back has just changed.
            OnPropertyChanged(nameof(CanGoBack));
        }

        /// <summary>
        /// Builds the printer's components from the configuration, selecting those chosen earlier
        /// in this run, and goes to the connection type.
        /// </summary>
        private void ChoosePrinter(PrinterEventArgs printer)
        {
            DiscoveryManager.StopDiscovery();
            SelectedPrinter = printer;
            var components = InstallationComponents.ForPrinter(printer.Model, printer.Address, InstallationManager);
            // A model without an SKU or an entry for this OS stays on the current step after the
            // error; in a silent run the discovery timer later ends the program.
            if (components.Count == 0)
            {
                Advice(Resources.litPrinterNotListed, HPDIIMessageBoxType.Error);
                return;
            }

            var remembered = ConfigurationManager.Instance.InstallationInfo.ComponentsSelectedList;
            Components.Clear();
            foreach (var component in components)
            {
                // With nothing remembered, the configured defaults stay. Otherwise mandatory
                // components and those matching a remembered Id are selected; if only app A is
                // remembered, a mandatory driver and A are selected and everything else is
                // cleared.
                component.IsSelected = remembered.Count == 0 ? component.IsSelected : component.IsMandatory || remembered.Any(x => x.Id == component.Id);
                Components.Add(component);
            }

            IsUsbPrinter = printer.ConnectionType == ConnectionType.USB;
            // IsUsbSupported depends on SelectedPrinter and has no setter, so it is announced
            // here.
            OnPropertyChanged(nameof(IsUsbSupported));
            // A silent run skips the connection and installation-type pages and installs the
            // selection directly.
            if (Parameters.Silent)
            {
                Install();
            }
            else
            {
                GoTo(Step(HPDIIStepWizard.FISelectConnectionTypeStep1, HPDIIStepWizard.MISelectConnectionTypeStep1), Navigation.SelectConnectionTypePage);
            }
        }

        /// <summary>
        /// Checks the disk space, keeps the selection in hplfi.xml and installs.
        /// </summary>
        private void Install()
        {
            double available = new HPDesignjetDiskSpace().GetFreeSpace(HPDesignjetDiskUnit.MB);
            // With 150.5 MB required and 100.7 MB free, the message shows 150.5 and 100, since the
            // available value is floored.
            if (SpaceRequiredMB > available)
            {
                Advice(Resources.litSpaceRequired + " " + SpaceRequiredMB + " " + Resources.litMB + ", " + Resources.litSpaceAvailable + " " + Math.Floor(available) + " " + Resources.litMB, HPDIIMessageBoxType.Error);
                return;
            }

            var remembered = ConfigurationManager.Instance.InstallationInfo.ComponentsSelectedList;
            // The stored list is replaced, not merged, so components deselected now are forgotten
            // in the next run.
            remembered.Clear();
            foreach (var component in Components.Where(x => x.IsSelected))
            {
                remembered.Add(component);
            }

            ConfigurationManager.Instance.SaveToDisk();
            var type = IsMaintenance ? HPDesignjetTypeOfInstallation.MaintenanceInstallation : HPDesignjetTypeOfInstallation.FirstInstallation;
            RunComponents(
                selected => InstallationManager.StartInstallation(selected, type, IsUsbPrinter),
                Step(HPDIIStepWizard.FIInstallingComponentsStep1, HPDIIStepWizard.MIInstallingComponentsStep1),
                Navigation.InstallingComponentsPage,
                selected => GoTo(Step(HPDIIStepWizard.FIFinishedInstallationStep1, HPDIIStepWizard.MIFinishedInstallationStep1), Navigation.FinishedInstallationPage));
        }

        private void OnPrinterDetected(object sender, PrinterEventArgs e)
        {
            // Queued to the UI thread because Printers is bound to the view and ChoosePrinter
            // changes pages.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                Printers.Add(e);
                bool isGivenAddress = !string.IsNullOrEmpty(Parameters.PrinterAddress)
                    && (string.Equals(e.Address, Parameters.PrinterAddress, StringComparison.OrdinalIgnoreCase) || string.Equals(e.HostName, Parameters.PrinterAddress, StringComparison.OrdinalIgnoreCase));
                // Only while a discovery page is current; a matching printer found after the user
                // moved on is only listed.
                if (isGivenAddress && (CurrentStep == HPDIIStepWizard.FIDiscoveryPrintersStep1 || CurrentStep == HPDIIStepWizard.MIDiscoveryPrintersStep1))
                {
                    ChoosePrinter(e);
                }
            }));
        }
    }
}
