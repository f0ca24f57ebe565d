/*
 * Maps a Tag to text in four languages, with one string property for each: En, Ru, Zh and Ja.
 */
namespace GalnoNia.Backend.Database.Models
{
    public class AdditionalTranslation
    {
        #region Properties
        public int Id { get; set; }

        public string Tag { get; set; }

        public string En { get; set; }

        public string Ru { get; set; }

        public string Zh { get; set; }

        public string Ja { get; set; }
        #endregion
    }
}
