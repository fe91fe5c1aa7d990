// Stand-in for the road-distance look-up the e-way bill screen asks for when the portal refuses a
// bill's distance (error 721). No distance service can be had here: GetDistance finds none and
// returns null, so the retry sends the bill with the distance left to the portal, as the first try.
using CommonLib;

namespace Aldavel.ViewModel.Tables.Edit
{
    public class LocationByAPI
    {
        public LocationByAPI(ICommonFuncDI commonFuncDI, IFileConfig fileConfig)
        {
        }

        public string GetDistance(string fromAddress1, string fromAddress2, string fromState, string fromPincode,
            string toAddress1, string toAddress2, string toState, string toPincode)
        {
            return null;
        }
    }
}
