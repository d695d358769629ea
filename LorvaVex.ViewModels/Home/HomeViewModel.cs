/*
 * Home page data: instruction content items, a logged-in flag and the available languages.
 */
using System;
using System.Collections.Generic;
using LorvaVex.ViewModels.Home;

namespace LorvaVex.ViewModels.Home
{
    [Serializable]
    public class HomeViewModel
    {
        public List<InstructionsViewModel> Instructions { get; set; }
        public bool UserLoggedIn { get; set; } 
        public List<LanguageViewModel> Languages { get; set; }
    }
}
