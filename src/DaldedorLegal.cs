/*
 * Rewrites an HTML string for display. It replaces each listed image URL with its bare file name
 * and adds "#" before every href target that lacks one. It also adds a viewport meta tag right
 * after "<head>" when the page has no viewport tag.
 */
using SimpleJSON;
using System.Linq;
using UnityEngine;
using System;

public class DaldedorLegal
{
  public static string[] countryCodes = new string[] { "us", "uk", "fr", "it", "de", "es" };
  public static string[] imageURLs = new string[] {
    "https://www.esrb.org/privacy/images/privacy_certified_confirm_color.gif",
    "https://assets.partner.example/static2/_ui/img/footer/partner-seal-1596150491.png"
  };

  public static string EditContent(string content)
  {
    string resultContent = content;
    foreach (string imageURL in imageURLs) {
      // The text after the last slash, e.g. "privacy_certified_confirm_color.gif".
      string imageString = imageURL.Substring(imageURL.LastIndexOf("/") + 1);
      resultContent = resultContent.Replace(imageURL, imageString);
    }
    // Every piece after the first begins with a link target, and the join puts the separators
    // back, so href="page.html" becomes href="#page.html".
    string[] hrefs = resultContent.Split(new string[] { "href=\"" }, StringSplitOptions.None);
    for (int i = 1, len = hrefs.Length; i < len; i++ )
    {
      if(hrefs[i][0] != '#')
      {
        hrefs[i] = '#' + hrefs[i];
      }
    }
    resultContent = string.Join("href=\"", hrefs);

    string metaViewport = "<meta name=\"viewport\" content=\"width=device-width, initial-scale=1\">";
    if (!(resultContent.Contains("name=\"viewport\"")) && resultContent.Contains("<head>"))
    {
      // The 6 is the length of "<head>", so the tag goes straight after it.
      resultContent = resultContent.Insert(resultContent.IndexOf("<head>") + 6, metaViewport);
    }
    return resultContent;
  }
}
