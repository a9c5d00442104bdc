/*
 * Returns the child element named after the current language, or the "en" child if there is none.
 */
using System.Xml.Linq;

public static class XLinQLocalizeExtension {
    public static string LocalizedValue(this XElement element) {
        return element.Element(LULocalization.GetLanguage()) == null ?
            element.Element("en").Value :
            element.Element(LULocalization.GetLanguage()).Value;
    }
}
