/*
 * Holds an advertisement's stored data, which is its id, name, links, and the ids of its
 * description and button text. Alongside these it keeps UI-facing values: text tags, logo and
 * image bitmaps, a BoxShadow, a front flag and a command. The stored part is plain
 * auto-properties, while the UI part uses backing fields with [Notify] and RaiseAndSetIfChanged
 * setters.
 */
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Hypocrite.Core.Extensions;
using Hypocrite.Core.Mvvm;
using Hypocrite.Core.Mvvm.Attributes;
using System.Windows.Input;

namespace GalnoNia.Backend.Database.Models
{
    public class Advertising : BindableObject
    {
        #region Fields
        private string _descriptionTag;
        private string _buttonTextTag;
        private Bitmap _logo;
        private Bitmap _image;
        private BoxShadow _adShadow;
        private bool _isFront;
        private ICommand _goByLinkCommand;
        #endregion

        #region Properties
        public int Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// DescriptionId and ButtonTextId are numeric ids. DescriptionTag and ButtonTextTag below
        /// are separate strings that this class never derives from them.
        /// </summary>
        public int DescriptionId { get; set; }

        public string ImageLink { get; set; }

        public string LogoLink { get; set; }

        public string ButtonLink { get; set; }

        public int ButtonTextId { get; set; }

        [Notify]
        public string DescriptionTag { get => _descriptionTag; set => this.RaiseAndSetIfChanged(ref _descriptionTag, value);}
        [Notify]
        public string ButtonTextTag { get => _buttonTextTag; set => this.RaiseAndSetIfChanged(ref _buttonTextTag, value);}
        [Notify]
        public Bitmap Logo { get => _logo; set => this.RaiseAndSetIfChanged(ref _logo, value);}
        [Notify]
        public Bitmap Image { get => _image; set => this.RaiseAndSetIfChanged(ref _image, value);}
        [Notify]
        public BoxShadow AdShadow { get => _adShadow; set => this.RaiseAndSetIfChanged(ref _adShadow, value);}
        [Notify]
        public bool IsFront { get => _isFront; set => this.RaiseAndSetIfChanged(ref _isFront, value);}
        /// <summary>
        /// GoByLinkCommand is settable like the other notified values; this class assigns no
        /// command itself and never reads ButtonLink.
        /// </summary>
        [Notify]
        public ICommand GoByLinkCommand { get => _goByLinkCommand; set => this.RaiseAndSetIfChanged(ref _goByLinkCommand, value);}

        #endregion


    }
}
