// Stand-in for the KDTele telephony component, the modem driver behind the fixed-line dial, which
// no registry serves. It dials nothing: it lists one made-up line and only raises the line and call
// states a call would pass through.
namespace KDTele
{
    public class KDPhone
    {
        public event IKDPhoneEvents_OnLineStateEventHandler OnLineState;
        public event IKDPhoneEvents_OnCallStateEventHandler OnCallState;

        public string[] Lines = { "Stand-in modem" };

        public void OpenLine(string name)
        {
            if (OnLineState != null)
                OnLineState(TxLineState.lsActivated, 0);
        }

        public void Dial(string number)
        {
            if (OnCallState != null)
            {
                OnCallState(TxCallState.csDialing, 0, 0, 1);
                OnCallState(TxCallState.csConnected, 0, 0, 1);
            }
        }

        public void HangUp()
        {
            if (OnCallState != null)
                OnCallState(TxCallState.csDisconnected, 0, 0, 1);
        }
    }
}
