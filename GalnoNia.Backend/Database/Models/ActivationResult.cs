/*
 * Carries an activation outcome: an IsActivated flag, a SecureHash string and an AccessType.
 */
namespace GalnoNia.Backend.Database.Models
{
    public class ActivationResult
    {
        #region Properties
        public bool IsActivated { get; set; }

        public string SecureHash { get; set; }

        public AccessType AccessType { get; set; }
        #endregion
    }
}
