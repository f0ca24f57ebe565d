// Stands in for Hypocrite's window settings (BaseWindowSettings, Visibility).
namespace Hypocrite.Core.Utils
{
    public enum Visibility
    {
        Visible,
        Hidden,
        Collapsed
    }
}

namespace Hypocrite.Core.Utils.Settings
{
    using Hypocrite.Core.Utils;

    public class BaseWindowSettings
    {
        public string ProductName { get; set; }

        /// <summary>An avares:// URI of the logo.</summary>
        public string LogoImage { get; set; }

        /// <summary>The main window fades in when first shown.</summary>
        public bool SmoothAppear { get; set; }

        public Visibility WindowProgressVisibility { get; set; }
    }
}
