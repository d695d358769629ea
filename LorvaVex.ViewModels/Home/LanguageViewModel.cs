/*
 * One language with its ID, display name and code.
 */
using System;

namespace LorvaVex.ViewModels.Home
{
    [Serializable]
    public class LanguageViewModel
    {
        public int LanguageID { get; set; }
        public string LanguageName { get; set; }
        public string LanguageCode { get; set; }
    }
}
