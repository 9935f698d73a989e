namespace Microsoft.Shell
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Remoting;
    using System.Runtime.Remoting.Channels;
    using System.Runtime.Remoting.Channels.Ipc;
    using System.Threading;
    using System.Windows;
    using System.Windows.Threading;

    /// <summary>
    /// The first launch owns a per-user mutex and listens on an IPC channel of the same name; a
    /// later launch sends its command line through that channel and does not run.
    /// </summary>
    public static class SingleInstance<TApplication> where TApplication : Application, ISingleInstanceApp
    {
        private const string ServiceName = "SingleInstanceService";

        private static Mutex singleInstanceMutex;
        private static IpcServerChannel channel;

        /// <summary>
        /// Returns true in the first instance; a later launch hands over its arguments and gets false.
        /// </summary>
        public static bool InitializeAsFirstInstance(string uniqueName)
        {
            string name = uniqueName + Environment.UserName;
            bool firstInstance;
            singleInstanceMutex = new Mutex(true, name, out firstInstance);
            if (firstInstance)
            {
                channel = new IpcServerChannel(name);
                ChannelServices.RegisterChannel(channel, true);
                RemotingServices.Marshal(new IPCRemoteService(), ServiceName);
            }
            else
            {
                ChannelServices.RegisterChannel(new IpcClientChannel(), true);
                IPCRemoteService service = (IPCRemoteService)RemotingServices.Connect(typeof(IPCRemoteService), "ipc://" + name + "/" + ServiceName);
                service.InvokeFirstInstance(Environment.GetCommandLineArgs());
            }
            return firstInstance;
        }

        public static void Cleanup()
        {
            if (singleInstanceMutex != null)
            {
                singleInstanceMutex.ReleaseMutex();
                singleInstanceMutex.Close();
                singleInstanceMutex = null;
            }
            if (channel != null)
            {
                ChannelServices.UnregisterChannel(channel);
                channel = null;
            }
        }

        /// <summary>
        /// Served by the first instance; runs the handover on the application's dispatcher.
        /// </summary>
        private class IPCRemoteService : MarshalByRefObject
        {
            public void InvokeFirstInstance(IList<string> args)
            {
                // Null only while the first instance has not yet created its App.
                if (Application.Current != null)
                {
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => ((TApplication)Application.Current).SignalExternalCommandLineArgs(args)));
                }
            }

            /// <summary>
            /// Keeps the served object alive for the life of the process.
            /// </summary>
            public override object InitializeLifetimeService()
            {
                return null;
            }
        }
    }
}
