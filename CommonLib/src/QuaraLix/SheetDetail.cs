/*
 * Groups three values for a sheet: the license sheet name, the trial sheet name and the sheet id.
 * All three are set together by the class's only constructor.
 */
namespace QuaraLix
{
    public class SheetDetail
    {
        public string LicenseSheetName { get; set; }
        public string TrialSheetName { get; set; }
        public string SheetId { get; set; }

        public SheetDetail(string licenseSheetName, string trialSheetName, string sheetId)
        {
            LicenseSheetName = licenseSheetName;
            TrialSheetName = trialSheetName;
            SheetId = sheetId;
        }
    }
}
