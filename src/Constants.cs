/*
 * Holds the application's fixed values in one place: the local database file path, the application
 * name, the menu debounce delay, the server base path and the page names used with it, and the
 * port used for devices.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;

namespace Synetra
{
  class Constants
  {
    public const string dbName = @"database\synetra.s3db";
    public const string appName = "HappyFingers";

    public const int menuDebounceMilliseconds = 300;

    public const string serverPath = "http://www.app.example/be3/";
    public const string webPath = "http://www.app.example";
    public const string loginPage = "login.php";
    public const string forgotPasswordPage = "forgotPass.php";
    public const string mobileDevicePage = "getDevice.php";
    public const string userFlagsPage = "getUserFlags.php";
    public const string pushPage = "pushprod.php";
    public const string versionPage = "getLatestVersion.php";
    public const string deviceReqPage = "deviceReq.php";
    public const string getPairPage = "getPair.php";
    public const string removePairPage = "removePair.php";
    public const string deviceReq3GPage = "deviceReq3G.php";
    public const string CancelDeviceReqPage = "cancelRemoteRequest.php";

    public const int devicePort = 36888;

    /// <summary>
    /// The private constructor keeps the class from being instantiated, so its constants are only
    /// read through the type name.
    /// </summary>
    private Constants() { }
  }
}
