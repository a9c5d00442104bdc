/*
 * Grants the daily bonus once per day. If it is due, the amount is sent to the server, then
 * credited locally and shown in a dialog. Every path ends in Close, which removes this object and
 * calls onFinished.
 */
using NovelData;
using UnityEngine;
using System;
using LanmeTia.Networking;
using LanmeTia.Json;
using ralviRen;

public class TaltalioDailyBonusMediator : MonoBehaviour {
    [SerializeField] private GameObject jewelGainDialogPrefab;
    [SerializeField] private int maxAmount = 100;
    public Action onFinished;

	void Start () {
        if(SaveManager.Instance.TimeUntilNextDailyBonus != TimeSpan.Zero)
        {
            this.Close();
            return;
        }

        // Capped by maxAmount: 150 life spent today with the default of 100 gives 100.
        int gainingJewel = Mathf.Min(this.maxAmount, SaveManager.Instance.TodaysLifeConsumption);

        // Blocks touches until the server answers; both callbacks remove it.
        var touchBlock = ralviRenTouchBlockScreen.Create(ralviRenRoot.Root, Color.clear);

        NovelAPI.SendDailyCheck(gainingJewel, s =>
        {
            Destroy(touchBlock);
            NovelData.SaveManager.Instance.GainDailyBonusInLife(gainingJewel);
            NovelData.SaveManager.Instance.ResetTodaysLifeConsumption();

            var dialogScript = ralviRenTools.AddChild(ralviRenRoot.Root, jewelGainDialogPrefab).GetComponent<JewelGainDialog>();
            dialogScript.SetJewel(gainingJewel);
            dialogScript.GetComponent<TaltalioDialogBase>().OnClose = Close;
        }, e =>
        {
            Destroy(touchBlock);
            new ralviRenDialogBuilder().SetTitle("Error").SetBody(e).AddButton("OK", () =>
			{
				this.Close();
				return true;
			}).Build();
        });
	}

    private void Close()
    {
        // Destroy is deferred to the end of the frame, so onFinished still runs.
        Destroy(this.gameObject);

        if (this.onFinished != null) {
            this.onFinished();
        }
    }
}
