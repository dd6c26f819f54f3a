/*
 * Code-behind of the wizard pages. Each constructor only calls InitializeComponent, which builds
 * the page from its XAML part, so the layout and bindings live in the markup. The classes share
 * names with the Navigation members that the view models pass to GoTo, such as
 * MaintenanceSelectionPage and FinishedUpgradePage.
 */
namespace Com.Hp.Evraria.Lfp.Ins.Presentation.Views.Pages
{
    // The pages of the wizards; each shows one step of its DataContext, the wizard view model.

    public partial class WelcomePage
    {
        public WelcomePage()
        {
            // Without this call the page would have no content, because the generated method is
            // what loads the markup.
            InitializeComponent();
        }
    }

    public partial class DiscoveryPrintersPage
    {
        public DiscoveryPrintersPage()
        {
            InitializeComponent();
        }
    }

    public partial class DiscoveryNotFoundPage
    {
        public DiscoveryNotFoundPage()
        {
            InitializeComponent();
        }
    }

    public partial class SelectConnectionTypePage
    {
        public SelectConnectionTypePage()
        {
            InitializeComponent();
        }
    }

    public partial class SelectInstallationTypePage
    {
        public SelectInstallationTypePage()
        {
            InitializeComponent();
        }
    }

    public partial class ComponentsToInstallPage
    {
        public ComponentsToInstallPage()
        {
            InitializeComponent();
        }
    }

    public partial class InstallingComponentsPage
    {
        public InstallingComponentsPage()
        {
            InitializeComponent();
        }
    }

    public partial class FinishedInstallationPage
    {
        public FinishedInstallationPage()
        {
            InitializeComponent();
        }
    }

    public partial class FinishedPage
    {
        public FinishedPage()
        {
            InitializeComponent();
        }
    }

    public partial class MaintenanceSelectionPage
    {
        /// <summary>
        /// Named with the MISelectionOptionsStep1 step, where Next either starts discovery or
        /// uninstalls the selected components.
        /// </summary>
        public MaintenanceSelectionPage()
        {
            InitializeComponent();
        }
    }

    public partial class ComponentsToUpgradePage
    {
        public ComponentsToUpgradePage()
        {
            InitializeComponent();
        }
    }

    public partial class StartUpgradeInstallation
    {
        /// <summary>
        /// Unlike the others it has no Page suffix. It is the upgrade wizard's first step after the
        /// welcome.
        /// </summary>
        public StartUpgradeInstallation()
        {
            InitializeComponent();
        }
    }

    public partial class UninstallingComponentsPage
    {
        /// <summary>
        /// Named with MIUninstallingStep1, the step that RunComponents shows while the uninstall
        /// runs.
        /// </summary>
        public UninstallingComponentsPage()
        {
            InitializeComponent();
        }
    }

    public partial class UpgradingComponentsPage
    {
        public UpgradingComponentsPage()
        {
            InitializeComponent();
        }
    }

    public partial class FinishedSuccessUninstallationPage
    {
        /// <summary>
        /// Reached when every uninstalled component ends ready. FinishedCompletedUninstallationPage
        /// is reached when any component does not.
        /// </summary>
        public FinishedSuccessUninstallationPage()
        {
            InitializeComponent();
        }
    }

    public partial class FinishedCompletedUninstallationPage
    {
        public FinishedCompletedUninstallationPage()
        {
            InitializeComponent();
        }
    }

    public partial class FinishedUpgradePage
    {
        /// <summary>
        /// Named with UIFinishedUpgradeStep1, where Next closes the upgrade window.
        /// </summary>
        public FinishedUpgradePage()
        {
            InitializeComponent();
        }
    }
}
