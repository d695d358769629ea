/*
 * Entity for a program with a link and an archive flag; its title and details live in per-language
 * ProgramsTranslation rows.
 */
namespace LorvaVex.DataLayer
{
    using System.Collections.Generic;

    public partial class Program
    {
        public Program()
        {
            this.ProgramsTranslations = new HashSet<ProgramsTranslation>();
        }

        public int ProgramID { get; set; }
        public string ProgramLink { get; set; }
        public bool IsProgramArchived { get; set; }

        public virtual ICollection<ProgramsTranslation> ProgramsTranslations { get; set; }
    }
}
