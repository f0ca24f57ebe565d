/*
 * Fills the profile and app settings regions on view-ready. Each region is navigated only while it
 * holds no views, so repeated view-ready calls do not add views again; the designer skips this.
 */
using System.Linq;
using Hypocrite.Core.Extensions;
using Hypocrite.Extensions;
using Hypocrite.Mvvm;
using GalnoNia.Interfaces.Settings;

namespace GalnoNia.ViewModels
{
    public class SettingsPageViewModel : ViewModelBase
    {
        public override void OnViewReady()
        {
            base.OnViewReady();
            if(Avalonia.Controls.Design.IsDesignMode)
                return;

            if (RegionManager.Regions["ProfileSettingsRegion"].Views.Count() == 0)
            {
                RegionManager.RequestNavigate<IProfileSettingsView>("ProfileSettingsRegion");
            }
            
            if (RegionManager.Regions["AppSettingsRegion"].Views.Count() == 0)
            {
                RegionManager.RequestNavigate<IAppSettingsView>("AppSettingsRegion");
            }
        }
    }
}
