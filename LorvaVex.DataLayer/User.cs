/*
 * Entity for a user with an EID, an administrator flag and an optional location type, null when
 * none is assigned.
 */
namespace LorvaVex.DataLayer
{
    using System;

    public partial class User
    {
        public int UserID { get; set; }
        public string EID { get; set; }
        public bool IsUserAdministrator { get; set; }
        public Nullable<int> LocationTypeID { get; set; }

        public virtual LocationType LocationType { get; set; }
    }
}
