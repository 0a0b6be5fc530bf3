/*
 * Shows a subscription product as "name - price" and hands that product to onClicked when clicked;
 * Setup must run first, or the click passes null.
 */
using System;
using JetBrains.Annotations;
using briraTix.Dalnodex.Models;
using UnityEngine;
using UnityEngine.UI;

public class SubscriptionPurchaseButton :MonoBehaviour {

	[SerializeField] private Text subscriptionText;

    /// <summary>
    /// Assigned by SubscriptionPurchasePanel.
    /// </summary>
    public Action<SubscriptionProductInfo> onClicked;


    private SubscriptionProductInfo subscriptionProduct;


    public void Setup(SubscriptionProductInfo subscription)
	{
        this.subscriptionProduct = subscription;
		this.subscriptionText.text = 
			subscriptionProduct.name
			+ " - " + subscriptionProduct.price;
	}

	[UsedImplicitly]
	public void OnClicked()
	{
		if (onClicked != null) onClicked(subscriptionProduct);
	}
}
