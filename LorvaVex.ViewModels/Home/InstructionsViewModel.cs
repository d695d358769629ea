/*
 * One content entry with an ID, a type text and the text itself.
 */
using System;

namespace LorvaVex.ViewModels.Home
{
    [Serializable]
    public class InstructionsViewModel
    {
        public int ContentID { get; set; }
        public string ContentType { get; set; }
        public string ContentText { get; set; }
    }
}
