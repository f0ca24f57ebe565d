/*
 * Holds a license record: its id, an app id, an activation key, a user name, a ClassId and a Group
 * number.
 */
namespace GalnoNia.Backend.Database.Models
{
    public class ChildLicense
    {
        #region Properties
        public int Id { get; set; }

        public int AppId { get; set; }

        public string ActivationKey { get; set; }

        public string UserName { get; set; }

        public int ClassId { get; set; }

        public int Group { get; set; }
        #endregion
    }
}
