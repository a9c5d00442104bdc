// Stand-in for the Tapjoy ads plug-in's AdInit: the offer wall has no ad network here, so showing it is logged and counted.
using UnityEngine;

public class AdInit
{
    static AdInit instance;
    public static AdInit Instance { get { return instance ?? (instance = new AdInit()); } }

    /// <summary>How many times the offer wall was asked for.</summary>
    public int OfferWallShows { get; private set; }

    public void ShowTapjoyOfferWall()
    {
        OfferWallShows++;
        Debug.Log("[Tapjoy] offer wall shown (no ad network on this machine)");
    }
}
