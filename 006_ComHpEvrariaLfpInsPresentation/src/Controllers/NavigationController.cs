/*
 * Builds and shows the installer's three wizard windows with their pages, the modal error and
 * lower-installation dialogs, and message boxes. Each wizard's Show method creates fresh page
 * controls in shared fields and one wizard view model. It passes the controller to that view model
 * through InitializeObject, then makes the view model the DataContext of every page it uses and of
 * the window. The page properties return whatever the most recent wizard build stored, so building
 * one wizard replaces the pages it shares with another. Message boxes reuse one view model and
 * always run on the thread that constructed the controller.
 */
using System.Threading;
using System.Windows.Controls;
using System.Windows.Threading;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Discovery;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Services;
using Com.Hp.Evraria.Lfp.Ins.Presentation.Interfaces;
using Com.Hp.Evraria.Lfp.Ins.Presentation.ViewModels;
using Com.Hp.Evraria.Lfp.Ins.Presentation.Views;
using Com.Hp.Evraria.Lfp.Ins.Presentation.Views.Pages;

namespace Com.Hp.Evraria.Lfp.Ins.Presentation.Controllers
{
    /// <summary>
    /// Deriving from DispatcherObject ties the controller to the dispatcher of the thread that
    /// constructs it, which AdviceMessageBox uses to marshal dialogs onto that thread.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "It is not neccessary to implement disposable.")]
    public class NavigationController : DispatcherObject, INavigationController
    {
        /// <summary>
        /// The instance of the ErrorInstallationView
        /// </summary>
        private ErrorInstallationView errorInstallationView;

        /// <summary>
        /// The instance of the LowerInstallationView
        /// </summary>
        private LowerInstallationView lowerInstallationView;

        /// <summary>
        /// The instance of the WizardFirstInstallationView
        /// </summary>
        private WizardFirstInstallationView wizardFirstInstallationView;

        /// <summary>
        /// The instance of the WizardMaintenanceInstallationView
        /// </summary>
        private WizardMaintenanceInstallationView wizardMaintenanceInstallationView;

        /// <summary>
        /// The instance of the WizardUpgradeInstallationView
        /// </summary>
        private WizardUpgradeInstallationView wizardUpgradeInstallationView;

        /// <summary>
        /// The instance of the WelcomePage
        /// </summary>
        private WelcomePage welcomePage;

        /// <summary>
        /// The instance of the DiscoveryPrintersPage
        /// </summary>
        private DiscoveryPrintersPage discoveryPrintersPage;

        /// <summary>
        /// The instance of the DiscoveryNotFoundPage
        /// </summary>
        private DiscoveryNotFoundPage discoveryNotFoundPage;

        /// <summary>
        /// The instance of the ComponentsToInstallPage
        /// </summary>
        private ComponentsToInstallPage componentsToInstallPage;

        /// <summary>
        /// The instance of the SelectConnectionTypePage
        /// </summary>
        private SelectConnectionTypePage selectConnectionTypePage;

        /// <summary>
        /// The instance of the SelectInstallationTypePage
        /// </summary>
        private SelectInstallationTypePage selectInstallationTypePage;

        /// <summary>
        /// The instance of the InstallingComponentsPage
        /// </summary>
        private InstallingComponentsPage installingComponentsPage;

        /// <summary>
        /// The instance of the FinishedInstallationPage
        /// </summary>
        private FinishedInstallationPage finishedInstallationPage;

        /// <summary>
        /// The instance of the FinishedPage
        /// </summary>
        private FinishedPage finishedPage;

        /// <summary>
        /// The instance of the MaintenanceSelectionPage
        /// </summary>
        private MaintenanceSelectionPage maintenanceSelectionPage;

        /// <summary>
        /// The instance of the ComponentsToUpgradePage
        /// </summary>
        private ComponentsToUpgradePage componentsToUpgradePage;

        /// <summary>
        /// The instance of the StartUpgradeInstallation
        /// </summary>
        private StartUpgradeInstallation startUpgradeInstallation;

        /// <summary>
        /// The instance of the UninstallingComponentsPage
        /// </summary>
        private UninstallingComponentsPage uninstallingComponentsPage;

        /// <summary>
        /// The instance of the UpgradingComponentsPage
        /// </summary>
        private UpgradingComponentsPage upgradingComponentsPage;

        /// <summary>
        /// The instance of the FinishedSuccessUninstallationPage
        /// </summary>
        private FinishedSuccessUninstallationPage finishedSuccessUninstallationPage;

        /// <summary>
        /// The instance of the FinishedCompletedUninstallationPage
        /// </summary>
        private FinishedCompletedUninstallationPage finishedCompletedUninstallationPage;

        /// <summary>
        /// The instance of the FinishedUpgradePage
        /// </summary>
        private FinishedUpgradePage finishedUpgradePage;

        /// <summary>
        /// One view model serves every message box. AdviceMessageBox reloads it before each dialog
        /// and reads its Yes or Ok flag after the dialog closes, so those flags only ever describe
        /// the most recent box.
        /// </summary>
        private InstallerMessageBoxVM viewModelMessageBox = new InstallerMessageBoxVM();
        /// <summary>
        /// Handed to the constructor of every wizard view model this controller builds.
        /// </summary>
        private IDiscoveryManager discoveryManager;

        /// <summary>
        /// Only stores the discovery manager. No window or page exists until a Show method runs, so
        /// every page property returns null before then.
        /// </summary>
        public NavigationController(IDiscoveryManager discoveryMan)
        {
            discoveryManager = discoveryMan;
        }

        /// <summary>
        /// Gets or sets the parameter parser.
        /// </summary>
        public ParameterParser ParameterParser { get; set; }

        /// <summary>
        /// Gets the WelcomePage instance.
        /// </summary>
        public UserControl WelcomePage
        {
            // Every wizard's Show method assigns a new WelcomePage, so this returns the one built
            // by the most recent wizard.
            get { return this.welcomePage; }
        }

        /// <summary>
        /// Gets the DiscoveryPrintersPage instance.
        /// </summary>
        public UserControl DiscoveryPrintersPage
        {
            // Set only by the first-installation and maintenance wizards; building the upgrade
            // wizard leaves the earlier value, or null, in place.
            get { return this.discoveryPrintersPage; }
        }

        /// <summary>
        /// Gets the DiscoveryNotFoundPage instance.
        /// </summary>
        public UserControl DiscoveryNotFoundPage
        {
            get { return this.discoveryNotFoundPage; }
        }

        /// <summary>
        /// Gets the ComponentsToInstallPage instance.
        /// </summary>
        public UserControl ComponentsToInstallPage
        {
            get { return this.componentsToInstallPage; }
        }

        /// <summary>
        /// Gets the SelectConnectionTypePage instance.
        /// </summary>
        public UserControl SelectConnectionTypePage
        {
            get { return this.selectConnectionTypePage; }
        }

        /// <summary>
        /// Gets the SelectInstallationTypePage instance.
        /// </summary>
        public UserControl SelectInstallationTypePage
        {
            get { return this.selectInstallationTypePage; }
        }

        /// <summary>
        /// Gets the InstallingComponentsPage instance.
        /// </summary>
        public UserControl InstallingComponentsPage
        {
            get { return this.installingComponentsPage; }
        }

        /// <summary>
        /// Gets the FinishedInstallationPage instance.
        /// </summary>
        public UserControl FinishedInstallationPage
        {
            get { return this.finishedInstallationPage; }
        }

        /// <summary>
        /// Gets the FinishedPage instance.
        /// </summary>
        public UserControl FinishedPage
        {
            get { return this.finishedPage; }
        }

        /// <summary>
        /// Gets the MaintenanceSelectionPage instance.
        /// </summary>
        public UserControl MaintenanceSelectionPage
        {
            // Only the maintenance wizard creates this page, so it is null until
            // ShowWizardMaintenanceInstallationView has run.
            get { return this.maintenanceSelectionPage; }
        }

        /// <summary>
        /// Gets the UninstallingComponentsPage instance.
        /// </summary>
        public UserControl UninstallingComponentsPage
        {
            // Created only by the maintenance wizard.
            get { return this.uninstallingComponentsPage; }
        }

        /// <summary>
        /// Gets the UpgradingComponentsPage instance.
        /// </summary>
        public UserControl UpgradingComponentsPage
        {
            get { return this.upgradingComponentsPage; }
        }

        /// <summary>
        /// Gets the FinishedSuccessUninstallationPage instance.
        /// </summary>
        public UserControl FinishedSuccessUninstallationPage
        {
            // Created only by the maintenance wizard, like the completed-uninstallation page
            // below.
            get { return this.finishedSuccessUninstallationPage; }
        }

        /// <summary>
        /// Gets the FinishedCompletedUninstallationPage instance.
        /// </summary>
        public UserControl FinishedCompletedUninstallationPage
        {
            get { return this.finishedCompletedUninstallationPage; }
        }

        /// <summary>
        /// Gets the FinishedUpgradePage instance.
        /// </summary>
        public UserControl FinishedUpgradePage
        {
            // Created only by the upgrade wizard, as are ComponentsToUpgradePage and
            // StartUpgradeInstallation.
            get { return this.finishedUpgradePage; }
        }

        /// <summary>
        /// Gets the ComponentsToUpgradePage instance.
        /// </summary>
        public UserControl ComponentsToUpgradePage
        {
            get { return this.componentsToUpgradePage; }
        }

        /// <summary>
        /// Gets the StartUpgradeInstallation instance.
        /// </summary>
        public UserControl StartUpgradeInstallation
        {
            get { return this.startUpgradeInstallation; }
        }

        /// <summary>
        /// To show the Wizard Window
        /// </summary>
        /// <param name="parameterParser">Parser that keeps parameters value</param>
        public void ShowWizardFirstInstallationView(ParameterParser parameterParser)
        {
            // Each wizard window is built at most once per controller. Later calls skip all setup,
            // including storing the new parameter parser, and only focus the existing window.
            if (this.wizardFirstInstallationView == null)
            {
                // Stored first because the Silent and Show checks further down read this property,
                // not the argument.
                this.ParameterParser = parameterParser;
                // The window and pages hold the view model as their DataContext, so it is disposed
                // when the window closes.
                WizardInstallationBase wizardFirstInstallationViewModel = new WizardFirstInstallationVM(discoveryManager);
                {
                    HPDIntegratedInstallerLogger.Logger.Debug("NavigationControler:ShowWizardFirstInstallationView --->  BEGIN.");
                    // Pages are created before InitializeObject, so the page properties already
                    // return this wizard's instances when the view model receives the controller.
                    this.welcomePage = new WelcomePage();
                    this.discoveryPrintersPage = new DiscoveryPrintersPage();
                    this.discoveryNotFoundPage = new DiscoveryNotFoundPage();
                    this.componentsToInstallPage = new ComponentsToInstallPage();
                    this.selectConnectionTypePage = new SelectConnectionTypePage();
                    this.selectInstallationTypePage = new SelectInstallationTypePage();
                    this.installingComponentsPage = new InstallingComponentsPage();
                    this.finishedInstallationPage = new FinishedInstallationPage();
                    this.finishedPage = new FinishedPage();

                    HPDIntegratedInstallerLogger.Logger.Debug("NavigationControler:ShowWizardFirstInstallationView --->  InitializeObject");
                    wizardFirstInstallationViewModel.InitializeObject(this);
                    HPDIntegratedInstallerLogger.Logger.Debug("NavigationControler:ShowWizardFirstInstallationView --->  Assign Data Contexts");

                    // All nine pages and the window share this one view model instance, so a value
                    // set while one page is shown is what the next page binds to.
                    this.welcomePage.DataContext = wizardFirstInstallationViewModel;
                    this.discoveryPrintersPage.DataContext = wizardFirstInstallationViewModel;
                    this.discoveryNotFoundPage.DataContext = wizardFirstInstallationViewModel;
                    this.componentsToInstallPage.DataContext = wizardFirstInstallationViewModel;
                    this.selectConnectionTypePage.DataContext = wizardFirstInstallationViewModel;
                    this.selectInstallationTypePage.DataContext = wizardFirstInstallationViewModel;
                    this.installingComponentsPage.DataContext = wizardFirstInstallationViewModel;
                    this.finishedInstallationPage.DataContext = wizardFirstInstallationViewModel;
                    this.finishedPage.DataContext = wizardFirstInstallationViewModel;

                    HPDIntegratedInstallerLogger.Logger.Debug("NavigationControler:ShowWizardFirstInstallationView --->  Create the New Wizard Installation Base");
                    this.wizardFirstInstallationView = new WizardFirstInstallationView(wizardFirstInstallationViewModel);
                    this.wizardFirstInstallationView.DataContext = wizardFirstInstallationViewModel;
                    // The handler captures this local view model, so the instance that gets
                    // disposed is this wizard's own even after another wizard replaces the page
                    // fields.
                    this.wizardFirstInstallationView.Closed += (sender, e) => wizardFirstInstallationViewModel.Dispose();

                    HPDIntegratedInstallerLogger.Logger.Debug("NavigationControler:ShowWizardFirstInstallationView --->  Show Wizard First Installation");

                    // Raising Topmost only around Show brings the new window in front of other
                    // windows; clearing it afterwards lets other windows cover it again.
                    this.wizardFirstInstallationView.Topmost = true;

                    // The window is shown unless the run is silent without the Show flag. For
                    // example, Silent true and Show false still builds the pages and view model
                    // but leaves the window hidden.
                    if (ParameterParser.Silent)
                    {
                        if (ParameterParser.Show)
                        {
                            this.wizardFirstInstallationView.Show();
                        }
                    }
                    else
                    {
                        this.wizardFirstInstallationView.Show();
                    }

                    this.wizardFirstInstallationView.Topmost = false;
                    HPDIntegratedInstallerLogger.Logger.Debug("NavigationControler:ShowWizardFirstInstallationView --->  END");
                }
            }
            else
            {
                // Reached on every call after the first, whatever parameter parser is passed.
                this.wizardFirstInstallationView.Focus();
            }
        }

        /// <summary>
        /// To show the Wizard Maintenance Installation Window
        /// </summary>
        /// <param name="parameterParser">Parser that keeps parameters value</param>
        public void ShowWizardMaintenanceInstallationView(ParameterParser parameterParser)
        {
            // Follows the same build-once rule as the first-installation wizard. It creates
            // thirteen pages, adding MaintenanceSelectionPage, UninstallingComponentsPage and the
            // two FinishedUninstallation pages to the first-installation set.
            if (this.wizardMaintenanceInstallationView == null)
            {
                this.ParameterParser = parameterParser;
                WizardInstallationBase wizardMaintenanceInstallationViewModel = new WizardMaintenanceInstallationVM(discoveryManager);
                {
                    this.welcomePage = new WelcomePage();
                    this.maintenanceSelectionPage = new MaintenanceSelectionPage();
                    this.discoveryPrintersPage = new DiscoveryPrintersPage();
                    this.discoveryNotFoundPage = new DiscoveryNotFoundPage();
                    this.componentsToInstallPage = new ComponentsToInstallPage();
                    this.selectConnectionTypePage = new SelectConnectionTypePage();
                    this.selectInstallationTypePage = new SelectInstallationTypePage();
                    this.installingComponentsPage = new InstallingComponentsPage();
                    this.finishedInstallationPage = new FinishedInstallationPage();
                    this.finishedPage = new FinishedPage();
                    this.uninstallingComponentsPage = new UninstallingComponentsPage();
                    this.finishedSuccessUninstallationPage = new FinishedSuccessUninstallationPage();
                    this.finishedCompletedUninstallationPage = new FinishedCompletedUninstallationPage();

                    // Runs after all thirteen pages exist, so the page properties already return
                    // the maintenance wizard's instances.
                    wizardMaintenanceInstallationViewModel.InitializeObject(this);

                    this.welcomePage.DataContext = wizardMaintenanceInstallationViewModel;
                    this.maintenanceSelectionPage.DataContext = wizardMaintenanceInstallationViewModel;
                    this.discoveryPrintersPage.DataContext = wizardMaintenanceInstallationViewModel;
                    this.discoveryNotFoundPage.DataContext = wizardMaintenanceInstallationViewModel;
                    this.componentsToInstallPage.DataContext = wizardMaintenanceInstallationViewModel;
                    this.selectConnectionTypePage.DataContext = wizardMaintenanceInstallationViewModel;
                    this.selectInstallationTypePage.DataContext = wizardMaintenanceInstallationViewModel;
                    this.installingComponentsPage.DataContext = wizardMaintenanceInstallationViewModel;
                    this.finishedInstallationPage.DataContext = wizardMaintenanceInstallationViewModel;
                    this.finishedPage.DataContext = wizardMaintenanceInstallationViewModel;
                    this.finishedSuccessUninstallationPage.DataContext = wizardMaintenanceInstallationViewModel;
                    this.finishedCompletedUninstallationPage.DataContext = wizardMaintenanceInstallationViewModel;

                    this.wizardMaintenanceInstallationView = new WizardMaintenanceInstallationView(wizardMaintenanceInstallationViewModel);
                    this.wizardMaintenanceInstallationView.DataContext = wizardMaintenanceInstallationViewModel;
                    this.wizardMaintenanceInstallationView.Closed += (sender, e) => wizardMaintenanceInstallationViewModel.Dispose();

                    this.wizardMaintenanceInstallationView.Topmost = true;
                    // Same visibility rule as the first-installation wizard: the window stays
                    // hidden only for a silent run without Show.
                    if (ParameterParser.Silent)
                    {
                        if (ParameterParser.Show)
                        {
                            this.wizardMaintenanceInstallationView.Show();
                        }
                    }
                    else
                    {
                        this.wizardMaintenanceInstallationView.Show();
                    }

                    this.wizardMaintenanceInstallationView.Topmost = false;
                }
            }
            else
            {
                this.wizardMaintenanceInstallationView.Focus();
            }
        }

        /// <summary>
        /// To show the Wizard Upgrade Installation Window
        /// </summary>
        /// <param name="parameterParser">Parser that keeps parameters value</param>
        public void ShowWizardUpgradeInstallationView(ParameterParser parameterParser)
        {
            // The upgrade wizard builds only five pages, including a new WelcomePage. It leaves
            // the discovery, component-selection and installation page fields set by the other
            // wizards untouched.
            if (this.wizardUpgradeInstallationView == null)
            {
                this.ParameterParser = parameterParser;
                WizardInstallationBase wizardUpgradeInstallationViewModel = new WizardUpgradeInstallationVM(discoveryManager);
                {
                    this.welcomePage = new WelcomePage();
                    this.startUpgradeInstallation = new StartUpgradeInstallation();
                    this.componentsToUpgradePage = new ComponentsToUpgradePage();
                    this.upgradingComponentsPage = new UpgradingComponentsPage();
                    this.finishedUpgradePage = new FinishedUpgradePage();

                    // As in the other wizards, the view model receives the controller only after
                    // its pages exist.
                    wizardUpgradeInstallationViewModel.InitializeObject(this);

                    this.welcomePage.DataContext = wizardUpgradeInstallationViewModel;
                    this.startUpgradeInstallation.DataContext = wizardUpgradeInstallationViewModel;
                    this.componentsToUpgradePage.DataContext = wizardUpgradeInstallationViewModel;
                    this.upgradingComponentsPage.DataContext = wizardUpgradeInstallationViewModel;
                    this.finishedUpgradePage.DataContext = wizardUpgradeInstallationViewModel;

                    this.wizardUpgradeInstallationView = new WizardUpgradeInstallationView(wizardUpgradeInstallationViewModel);
                    this.wizardUpgradeInstallationView.DataContext = wizardUpgradeInstallationViewModel;
                    this.wizardUpgradeInstallationView.Closed += (sender, e) => wizardUpgradeInstallationViewModel.Dispose();

                    this.wizardUpgradeInstallationView.Topmost = true;
                    // Same truth table as the nested checks in the other wizards. Not silent shows
                    // the window, silent with Show shows it, and silent without Show keeps it
                    // hidden.
                    if (!ParameterParser.Silent || ParameterParser.Show)
                    {
                        this.wizardUpgradeInstallationView.Show();
                    }
                    this.wizardUpgradeInstallationView.Topmost = false;
                }
            }
            else
            {
                this.wizardUpgradeInstallationView.Focus();
            }
        }

        /// <summary>
        /// To show the Error Installation Window
        /// </summary>
        public void ShowErrorInstallationView()
        {
            // Unlike the wizards, this builds a new window and view model on every call.
            // ShowDialog blocks the caller until the dialog is closed.
            this.errorInstallationView = new ErrorInstallationView();
            // The view model receives the controller, the same way the wizard view models do.
            this.errorInstallationView.DataContext = new ErrorInstallationVM(this);
            this.errorInstallationView.ShowDialog();
        }

        /// <summary>
        /// To show the Lower Installation Window
        /// </summary>
        public void ShowLowerInstallationView()
        {
            // Also rebuilt on each call and modal, like the error dialog.
            this.lowerInstallationView = new LowerInstallationView();
            this.lowerInstallationView.DataContext = new LowerInstallationVM(this);
            this.lowerInstallationView.ShowDialog();
        }

        /// <summary>
        /// Shows a modal message box over the chosen wizard window and returns the user's answer
        /// once the box has closed. Dispatcher.Invoke is synchronous, so a caller on a worker
        /// thread also waits for the dialog to be dismissed before the answer is read. YesNo,
        /// YesCancel and ContinueCancel return the view model's Yes flag, Ok returns its Ok flag,
        /// and Cancel and Close return false.
        /// </summary>
        public bool AdviceMessageBox(string message, string title, Enumerators.HPDIIMessageBoxType type, Enumerators.HPDIIButtonBoxType buttonType, HPDIIOwnerVM owner)
        {
            //Load the message box view model
            viewModelMessageBox.LoadComponentsMessageBox(message, title, type, buttonType);

            //Declare the message box view
            InstallerMessageBoxView messageBox = null;

            // CheckAccess is true only on the thread that constructed the controller; the owner
            // windows belong to that thread, so other threads must marshal the dialog onto it.
            if (this.Dispatcher.CheckAccess())
            {
                OpenMessageBox(messageBox, viewModelMessageBox, owner);
            }
            else
            {
                // The ThreadStart wrapper gives Invoke a delegate type, and the call returns only
                // after OpenMessageBox and its ShowDialog have finished.
                this.Dispatcher.Invoke(DispatcherPriority.Input, new ThreadStart(() => { OpenMessageBox(messageBox, viewModelMessageBox, owner); }));
            }

            //Get the Result of the MessageBox
            bool result = false;
            // Cancel and Close match none of these branches, so those button sets always yield
            // false.
            if (buttonType == Enumerators.HPDIIButtonBoxType.YesNo)
            {
                result = viewModelMessageBox.Yes;
            }
            else if (buttonType == Enumerators.HPDIIButtonBoxType.YesCancel)
            {
                result = viewModelMessageBox.Yes;
            }
            else if (buttonType == Enumerators.HPDIIButtonBoxType.ContinueCancel)
            {
                result = viewModelMessageBox.Yes;
            }
            else if (buttonType == Enumerators.HPDIIButtonBoxType.Ok)
            {
                result = viewModelMessageBox.Ok;
            }

            return result;
        }

        /// <summary>
        /// Builds a new box view around the shared view model, attaches it to the wizard window
        /// named by owner, and blocks in ShowDialog until the user closes it.
        /// </summary>
        private void OpenMessageBox(InstallerMessageBoxView messageBox, InstallerMessageBoxVM viewModel, HPDIIOwnerVM owner)
        {
            messageBox = new InstallerMessageBoxView(viewModel);

            //Select the owner
            switch (owner)
            {
                // An owned box stays above its wizard window. If that wizard was never built, its
                // field is null and the box opens with no owner.
                case HPDIIOwnerVM.WizardFirstInstallationView:
                    messageBox.Owner = wizardFirstInstallationView;
                    break;

                case HPDIIOwnerVM.WizardMaintenanceInstallationView:
                    messageBox.Owner = wizardMaintenanceInstallationView;
                    break;

                case HPDIIOwnerVM.WizardUpgradeInstallationView:
                    messageBox.Owner = wizardUpgradeInstallationView;
                    break;
            }
            // Modal, so the view model's answer flags are final once this returns.
            messageBox.ShowDialog();
        }
    }
}
