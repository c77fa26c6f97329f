// Stand-in for the vendor's licence server, which can't be had here: it refuses every request,
// so there is never a licence.
namespace rmLicenseServer
{
    public static class LicenseServer
    {
        /// <summary>Asks the server; false, with its reason in answer, when it refuses.</summary>
        public static bool Request(string request, out string answer)
        {
            answer = "The licence server refused the request: no licence is available.";
            return false;
        }
    }
}
