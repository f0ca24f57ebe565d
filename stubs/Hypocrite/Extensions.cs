// Stands in for Hypocrite's region extensions: RequestNavigate<TView>(regionName).
using Prism.Regions;

namespace Hypocrite.Extensions
{
    public static class RegionManagerExtensions
    {
        /// <summary>Shows in the region the view registered (or made) for TView; see IRegionManager.RequestNavigate.</summary>
        public static void RequestNavigate<TView>(this IRegionManager regionManager, string regionName) =>
            regionManager.RequestNavigate(regionName, typeof(TView));
    }
}
