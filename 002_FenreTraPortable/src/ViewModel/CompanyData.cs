namespace FenreTra.Portable.ViewModel
{
    /// <summary>
    /// Holds the companies view model, like ClienteData and HelpData do for theirs.
    /// </summary>
    public class CompanyData
    {
        public CompaniesVM currentCompany { get; set; }
    }
}
