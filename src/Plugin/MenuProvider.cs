/*
 * Supplies the admin menu with a single link to the configuration page, shown only to users who
 * meet the add-on's role policy.
 */
using EPiServer.Framework.Localization;
using EPiServer.Shell.Navigation;

namespace Talvoria.Optimizely.CMS.Plugin;

[MenuProvider]
public class MenuProvider : IMenuProvider
{
  public IEnumerable<MenuItem> GetMenuItems()
  {
    // When "/vevconfig/menu" has no text for the current UI culture, the label is "Talvoria
    // fallback".
    var talvoriaMenuText = LocalizationService.Current.GetStringByCulture("/vevconfig/menu", "Talvoria fallback", System.Globalization.CultureInfo.CurrentUICulture);
    var menuItems = new List<MenuItem>
    {
      new UrlMenuItem(talvoriaMenuText, "/global/cms/admin/configurations/vevconfig", "/talvoria-addon/talvoria-configuration")
      {
        SortIndex = 1010,
        AuthorizationPolicy = "Talvoria.Optimizely.CMS.Plugin:Security:Policy"
      }
    };
    return menuItems;
  }
}
