/*
 * Holds one email address with its label and local label, set together by the three-argument
 * constructor.
 */
namespace Synetra
{
    public class cEmailAddress
    {
        public string EmailAddress;
        public string Label;
        public string localLabel;

        public cEmailAddress() { }
        public cEmailAddress(string iEmailAddress, string iLabel,string ilocalLabel)
        {
            EmailAddress = iEmailAddress;
            Label = iLabel;            
            localLabel = ilocalLabel;
        }
    }
}
