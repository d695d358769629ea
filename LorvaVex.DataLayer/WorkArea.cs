/*
 * Entity for a work area with an archive flag; its names live in WorkAreasTranslation rows, each
 * tied to a LanguageID.
 */
namespace LorvaVex.DataLayer
{
    using System.Collections.Generic;

    public partial class WorkArea
    {
        public WorkArea()
        {
            this.WorkAreasTranslations = new HashSet<WorkAreasTranslation>();
        }

        public int WorkAreaID { get; set; }
        public bool IsWorkAreaArchived { get; set; }

        public virtual ICollection<WorkAreasTranslation> WorkAreasTranslations { get; set; }
    }
}
