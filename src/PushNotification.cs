namespace Synetra
{
    /// <summary>
    /// The message and action the backend pushes to the phone ahead of a device request.
    /// </summary>
    public class PushNotification
    {
        public string m_Message;
        public string m_Action;

        public PushNotification(string Message, string Action)
        {
            m_Message = Message;
            m_Action = Action;
        }
    }
}
