/*
 * Shows a test menu with a product text field and a Call Pay button that starts a Facebook canvas
 * payment for the entered product.
 */
using Facebook.Unity;
using UnityEngine;

namespace Facebook.Unity.Example
{
    internal class Pay : MenuBase
    {
        private string payProduct = string.Empty;

        public Pay()
        {

        }

        protected override void GetGui()
        {
            this.LabelAndTextField("Product: ", ref this.payProduct);
            if (Button("Call Pay"))
            {
                CallFBPay();
            }

            GUILayout.Space(10);

        }
        
        void CallFBPay()
        {
            // Buys quantity 1 with the "purchaseitem" action, leaves the other optional arguments
            // null, and passes HandleResult as the callback.
            FB.Canvas.Pay(
                payProduct,
                "purchaseitem",
                1, //int optional quantity = 1
                null,
                null,
                null,
                null,
                null,
                HandleResult //FacebookDelegate
            );
        }
    }
}
