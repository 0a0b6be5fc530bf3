/*
 * Outcomes a subscription purchase can report, from purchased to store not initialized.
 */
namespace briraTix.Dalnodex.Models
{
	public enum SubscriptionPurchaseResponseType
	{
		PURCHASED,
		FRAUDULENT_PURCHASED,
		ERROR,
		IN_APP_NOT_INITIALIZED
	}
}
