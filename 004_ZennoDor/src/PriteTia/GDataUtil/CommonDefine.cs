/*
 * Holds string constants that tag instant-messaging protocols and website kinds in Google Data
 * contact entries.
 */
namespace PriteTia.GDataUtil {
  public static class IMProtocols { 

    /// <summary>
    /// Protocol values are full URIs in the 2005 Google schema namespace, with a fragment that
    /// names the service.
    /// </summary>
    public const string IsAIM = "http://schemas.google.com/g/2005#AIM";

    public const string IsMSN = "http://schemas.google.com/g/2005#MSN";

    public const string IsYahoo = "http://schemas.google.com/g/2005#YAHOO";

    public const string IsSkype = "http://schemas.google.com/g/2005#SKYPE";

    public const string IsQQ = "http://schemas.google.com/g/2005#QQ";

    public const string IsGoogleTalk = "http://schemas.google.com/g/2005#GOOGLE_TALK";

    public const string IsICQ = "http://schemas.google.com/g/2005#ICQ";

    public const string IsJabber = "http://schemas.google.com/g/2005#JABBER";
  }

  public static class WebsiteRels {

    /// <summary>
    /// Website rel values are bare lowercase tokens, not URIs.
    /// </summary>
    public const string IsHomePage = "home-page";

    public const string IsBlog = "blog";

    public const string IsProfile = "profile";

    public const string IsHome = "home";

    public const string IsWork = "work";

    public const string IsOther = "other";

    public const string IsFTP = "ftp";
  }
}
