namespace LanmeTia.Billing
{
	/** 課金アイテムのタイプ */
	public enum BillingType
	{
		/** 消耗品 */
		CONSUMABLE,

		/** 永続動作 */
		PERSISTENT,

		/** 不明なアイテム */
		UNKNOWN
	}
}
