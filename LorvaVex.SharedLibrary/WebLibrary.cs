/*
 * Flattens model-state validation results into one list of error message strings, across every
 * field's errors, in dictionary order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace LorvaVex.SharedLibrary
{
    public sealed class WebLibrary
    {
        public List<string> GetErrorList(ModelStateDictionary modelState)
        {
            var errorList = (from item in modelState
                             from error in item.Value.Errors
                             select error.ErrorMessage).ToList();

            return errorList;
        }
    }

}
