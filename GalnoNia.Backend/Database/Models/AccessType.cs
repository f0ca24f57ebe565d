/*
 * Holds an access type's id, name and stored activation type id, and exposes that id cast to
 * ActivationType on every read.
 */
using Hypocrite.Core.Mvvm;

namespace GalnoNia.Backend.Database.Models
{
    public class AccessType : BindableObject
    {
        #region Properties
        public int Id { get; set; }

        public string Name { get; set; }

        public short ActivationTypeId { get; set; }

        public ActivationType ActivationType => (ActivationType)ActivationTypeId;
        #endregion

    }
}
