/*
 * Looks up localized strings by key in the presentation resource table, using a culture fixed at
 * construction.
 */
using System.Globalization;
using System.Resources;
using Com.Hp.Evraria.Lfp.Ins.Presentation.Properties;
using Com.Hp.Evraria.Lfp.Ins.Infrastructure.Services;

namespace Com.Hp.Evraria.Lfp.Ins.Presentation.Services
{
    public class ResourcesStringLocator : ILiteralStringLocator
    {
        private readonly ResourceManager resourceManager_;
        private readonly CultureInfo culture_;

        public ResourcesStringLocator(CultureInfo cultureInfo = null)
        {
            // If this stays null, GetString uses the current UI culture on each call.
            culture_ = cultureInfo ?? Com.Hp.Evraria.Lfp.Ins.Presentation.Properties.Resources.Culture;
            resourceManager_ = Com.Hp.Evraria.Lfp.Ins.Presentation.Properties.Resources.ResourceManager;
        }

        public string GetStringNames(string idValue)
        {
            // Returns null when idValue matches no resource in the culture or its fallbacks.
            return resourceManager_.GetString(idValue, culture_);
        }
    }
}
