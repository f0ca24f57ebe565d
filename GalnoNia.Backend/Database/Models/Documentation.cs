/*
 * Links a documentation entry to an app and a programming language by id, and stores the entry's
 * docs link.
 */
using Hypocrite.Core.Extensions;
using Hypocrite.Core.Mvvm;
using Hypocrite.Core.Mvvm.Attributes;

namespace GalnoNia.Backend.Database.Models
{
    public class Documentation : BindableObject
    {
        #region Fields

        private Product _app;
        private ProgrammingLanguage _progLang;

        #endregion

        #region Properties
        public int Id { get; set; }

        public int AppId { get; set; }

        public int ProgLangId { get; set; }

        public string DocsLink { get; set; }

        /// <summary>
        /// DocumentationService.PostPrepare fills App and ProgLang by matching AppId and
        /// ProgLangId; either stays null when no match is found.
        /// </summary>
        [Notify]
        public Product App { get => _app; set => this.RaiseAndSetIfChanged(ref _app, value);}
        [Notify]
        public ProgrammingLanguage ProgLang { get => _progLang; set => this.RaiseAndSetIfChanged(ref _progLang, value);}

        #endregion
    }
}
