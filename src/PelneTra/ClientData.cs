/*
 * Groups email address, admin password, client name, subject and body.
 */
namespace PelneTra
{
    public struct ClientData
    {
        public string EmailAdress;
        public string AdminPassword;
        public string ClientName;
        public string Subject;
        public string Body;
    }
}
