namespace LorvaVex.SharedLibrary
{
    /// <summary>
    /// Messages shown by the admin pages. The update texts are format strings: the error takes the
    /// "-ing" verb and the entity, the success the entity and the past tense.
    /// </summary>
    public static class TextAndLabels
    {
        public const string AdminGeneralErrorLoadData = "There was a problem loading the data. Please try again.";
        public const string AdminJobAreasUpdateError = "There was a problem {0} the {1}.";
        public const string AdminJobAreasUpdateSuccess = "The {0} was {1} successfully.";
    }
}
