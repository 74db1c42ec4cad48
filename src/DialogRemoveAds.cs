/*
 * Offers ad removal either as a one-time product for this game or as a subscription for all games,
 * relaying each choice to a callback set by the opener. It closes itself on enable in a no-ads
 * build. Start shows each item only when that kind of purchase is allowed.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogRemoveAds : BaseGameDialog {
	public BaseGameDialog prefabRemoveAdsDescDialog;

	public System.Action RemoveAdsThisGame;
	public System.Action RemoveAdsAllGames;

	public GameObject productItem;
	public GameObject subscriptionItem;

    void OnEnable()
    {
        if (AccountManager.Instance.IsNoAdsVersion)
        {
            OnCloseClicked(string.Empty);
        }
    }

    // Use this for initialization
    void Start () {
		InitItems();
	}

	public void OnButtonCloseClicked() {
		OnCloseClicked ("true");
	}

	public void OnButtonThisGameClicked()
	{
		if (RemoveAdsThisGame != null)
        {
			RemoveAdsThisGame();
		}
	}

	public void OnButtonAllGameClicked()
	{
		if (RemoveAdsAllGames != null)
        {
			RemoveAdsAllGames();
		}
	}

	public void OnButtonHintClicked() {
		// The description dialog keeps its default close-all setting, so its close button closes
		// every dialog.
		this.gameManager.DIALOG_OPENER.OpenDialog(prefabRemoveAdsDescDialog, null);
	}

	private void InitItems() 
	{
		productItem.SetActive(AccountManager.Instance.isProductionAllowed);
		subscriptionItem.SetActive(AccountManager.Instance.isSubscriptionAllowed);

		if (productItem.activeSelf)
		{
			// The product item is disabled for premium users, while a visible subscription item is
			// always left interactable.
			if (AccountManager.Instance.IsPremiumUser)
            {
				productItem.GetComponent<Button>().interactable = false;
			}
			else
            {
				productItem.GetComponent<Button>().interactable = true;
			}
		}

		if (subscriptionItem.activeSelf)
		{
			subscriptionItem.GetComponent<Button>().interactable = true;
		}
	}
}
