namespace Synetra
{
    /// <summary>
    /// A labelled phone number; localLabel is stored alongside Label.
    /// </summary>
    public class cPhoneNumber
    {
        public string Number;
        public string Label;
        public string localLabel;

        public cPhoneNumber() { }
        public cPhoneNumber(string iNumber, string iLabel, string ilocalLabel)
        {
            Number = iNumber;
            Label = iLabel;
            localLabel = ilocalLabel;
        }
    }
}
