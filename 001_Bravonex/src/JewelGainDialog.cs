/*
 * Shows how many jewels were gained in a localized text and reveals the fairy object one second
 * after the dialog starts.
 */
using System.Collections;
using System.Collections.Generic;
using ralviRen;
using UnityEngine;
using UnityEngine.UI;

public class JewelGainDialog : MonoBehaviour
{

    [SerializeField]
    GameObject fairy;
    [SerializeField]
    Text jewelGainText;

    IEnumerator Start()
    {
        yield return new WaitForSeconds(1);
        fairy.SetActive(true);
    }

    public void SetJewel(int amount)
    {
        jewelGainText.text = LULocalization.Get("jewel_gain", amount.ToString());
    }
}
