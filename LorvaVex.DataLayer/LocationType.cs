/*
 * Entity for a location type whose names sit in per-language translation rows; Users lists the
 * users assigned to it.
 */
namespace LorvaVex.DataLayer
{
    using System.Collections.Generic;

    public partial class LocationType
    {
        public LocationType()
        {
            this.LocationTypesTranslations = new HashSet<LocationTypesTranslation>();
            this.Users = new HashSet<User>();
        }

        public int LocationTypeID { get; set; }

        public virtual ICollection<LocationTypesTranslation> LocationTypesTranslations { get; set; }
        public virtual ICollection<User> Users { get; set; }
    }
}
