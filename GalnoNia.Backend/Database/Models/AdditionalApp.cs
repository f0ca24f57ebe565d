/*
 * Describes an extra application by id, name, image link, download link and download path, and
 * holds a bitmap for its image.
 */
using Hypocrite.Core.Extensions;
using Hypocrite.Core.Mvvm;
using Hypocrite.Core.Mvvm.Attributes;
using GalnoNia.Backend.DataHolders;

namespace GalnoNia.Backend.Database.Models
{
    public class AdditionalApp : BindableObject
    {
        #region Fields
        private Avalonia.Media.Imaging.Bitmap _image;
        #endregion

        #region Properties
        public int Id { get; set; }

        public string Name { get; set; }

        public string ImageLink { get; set; }

        public string DownloadLink { get; set; }

        public string DownloadPath { get; set; }
        
        /// <summary>
        /// Image is the only member here with a backing field and [Notify]; its setter goes through
        /// RaiseAndSetIfChanged, unlike the plain auto-properties.
        /// </summary>
        [Notify]
        public Avalonia.Media.Imaging.Bitmap Image { get => _image; set => this.RaiseAndSetIfChanged(ref _image, value); }

        #endregion
    }
}
