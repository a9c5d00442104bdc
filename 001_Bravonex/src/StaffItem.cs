/*
 * Fills one credits entry from a staff XML element: it sets the localized role and name texts and
 * wires link buttons to the URLs under its "link" child.
 */
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.UI;

public class StaffItem : MonoBehaviour
{
	[SerializeField]
	Text role;
	[SerializeField]
	Text staffName;
    [SerializeField]
    Button twitter;
    [SerializeField]
    Button facebook;
    [SerializeField]
    Button hp;

	public void SetStaff(XElement element)
	{
        role.text = element.Element("role").LocalizedValue();
		staffName.text = element.Element("name").LocalizedValue();
        var links = element.Element("link");
        // When there is no "link" element, the parent of the first link button is destroyed, which
        // removes the link buttons together.
        if (links == null) Destroy(twitter.transform.parent.gameObject);
        else
        {
            // Each link child that is present wires its button to open that child's text as a URL,
            // read at click time. Each missing child destroys its button.
            if (links.Element("twitter") != null) twitter.onClick.AddListener(() => Application.OpenURL(links.Element("twitter").Value));
            else Destroy(twitter.gameObject);

            if (links.Element("facebook") != null) facebook.onClick.AddListener(() => Application.OpenURL(links.Element("facebook").Value));
            else Destroy(facebook.gameObject);

            if (links.Element("hp") != null) hp.onClick.AddListener(() => Application.OpenURL(links.Element("hp").Value));
            else Destroy(hp.gameObject);
        }
	}
}
