using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using Synetra;

namespace Synetra.Tests
{
    /// <summary>
    /// Reaches the protected and private members through which the app builds and reads its
    /// messages, as its own request threads call them.
    /// </summary>
    internal static class Protected
    {
        public static object Call(object target, string name, params object[] args)
        {
            return Call(target.GetType(), target, name, args);
        }

        public static object Call(Type declaring, object target, string name, params object[] args)
        {
            try
            {
                return declaring.GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        /// <summary>The XML a phone request sends, as text.</summary>
        public static string Xml(DeviceRequest request)
        {
            return Encoding.UTF8.GetString(((MemoryStream)Call(request, "GetXML")).ToArray());
        }
    }
}
