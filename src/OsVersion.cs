using System;
using System.Security.Permissions;
using Microsoft.Win32;

namespace Synetra
{
    internal class OSVersion
    {
        /// <summary>
        /// Gets the computer architecture.
        /// </summary>
        /// <returns>The system architecture: 32 for 32 bit or 64 for 64 bit</returns>
        private static int getOSArchitecture()
        {
            // Asks Windows itself, so a 64-bit process on 64-bit Windows counts as well as a 32-bit one.
            if (Environment.Is64BitOperatingSystem)
            {
                return 64;
            }

            return 32;
        }

        public static bool IsXP()
        {
            OperatingSystem OS = Environment.OSVersion;
            Version VS = OS.Version;

            bool isXP = false;

            if (OS.Platform == PlatformID.Win32NT)
            {
                // Any NT 5.x except 5.0 counts, so 5.1 and 5.2 return true and 5.0 returns false.
                if ((VS.Major == 5) && (VS.Minor != 0))
                {
                    isXP = true;
                }
            }

            return isXP;
        }

        public static string getFullOSInfo()
        {
            OperatingSystem OS = Environment.OSVersion;
            Version VS = OS.Version;

            string verName = "";

            // Win32Windows versions are told apart by minor version. Unmatched minors leave the
            // name empty.
            if (OS.Platform == PlatformID.Win32Windows)
            {
                switch (VS.Minor)
                {
                    case 0:
                        verName = "95";
                        break;
                    case 10:
                        if (VS.Build == 2222)
                            verName = "98SE";
                        else
                            verName = "98";
                        break;
                    case 90:
                        verName = "Me";
                        break;
                    default:
                        break;
                }
            }
            else if (OS.Platform == PlatformID.Win32NT)
            {
                switch (VS.Major)
                {
                    case 3:
                        verName = "NT 3.51";
                        break;
                    case 4:
                        verName = "NT 4.0";
                        break;
                    case 5:
                        if (VS.Minor == 0)
                            verName = "2000";
                        else
                            verName = "XP";
                        break;
                    case 6:
                        // Minor 0 is Vista, 1 is 7, 2 is 8 and 3 is 8.1.
                        if (VS.Minor == 0)
                            verName = "Vista";
                        else if (VS.Minor == 1)
                            verName = "7";
                        else if (VS.Minor == 2)
                            verName = "8";
                        else
                            verName = "8.1";
                        break;
                    // Unlisted majors fall through with no name.
                    default:
                        break;
                }
            }
            //make sure we actually got something in our OS check
            //we don't want to just return " Service Pack 2" or " 32-bit"
            //that information is useless without the OS version.
            if (verName != "")
            {
                // An empty ServicePack appends nothing. For example, 5.1 with "Service Pack 3" and
                // a 32 result gives "XP Service Pack 3 32-bit", and 6.1 with none and 64 gives "7
                // 64-bit".
                if (OS.ServicePack != "")
                {
                    //Append service pack onto end of OS Version
                    verName += " " + OS.ServicePack;
                }
                //Append bit-ness (architecture) to end of OS Version
                verName += " " + getOSArchitecture() + "-bit";
            }
            //Return the information we've gathered.
            return verName;
        }
    }
}
