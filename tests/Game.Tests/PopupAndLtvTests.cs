/*
 * Tests a reward popup's click delay on the component by itself, and checks the analytics events
 * that the LTV sender posts, read back through LtvEvents. Both tests build their objects directly
 * on new GameObjects without booting the game.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PopupAndLtvTests : GameTest
    {
        [Fact]
        public void RewardPopupIgnoresClicksUntilItsDelayThenReportsTheAnswer()
        {
            if (Isolated()) return;
            var popupObject = new GameObject("Popup");
            // The object stays inactive while its fields are set, so the activation below is the
            // popup's first appearance, which the delay counts from.
            popupObject.SetActive(false);
            var popup = popupObject.AddComponent<PopupGenericReward>();
            popup.DelayInteractionEnablingAfterFirstAppear = true;
            popup.Count = new GameObject("Count").AddComponent<TranslatedUIText>();
            int positive = 0, negative = 0;
            popup.onPositiveAnswer += () => positive++;
            popup.onNegativeAnswer += () => negative++;

            popupObject.SetActive(true);
            popup.SetCount("+1");
            // A click before the delay has passed is ignored: no answer fires and the popup stays
            // open.
            popup.OnPositiveAnswerClicked();
            Assert.Equal(0, positive);
            Assert.True(popupObject.activeSelf);

            // Once the delay plus 0.1 s has passed, a click is answered once and closes the popup,
            // and the count set earlier is kept.
            Engine.Run(PopupGenericReward.InteractionEnablingDelay + 0.1f);
            popup.OnNegativeAnswerClicked();
            Assert.Equal(1, negative);
            Assert.Equal(0, positive);
            Assert.False(popupObject.activeSelf);
            Assert.Equal("+1", popup.Count.text);
        }

        [Fact]
        public void LtvEventCarriesItsNameInstallationAndParametersAndIsDroppedOffline()
        {
            if (Isolated()) return;
            var sender = new GameObject("Ltv").AddComponent<Ltv.LtvEventSender>();

            sender.SendPopupDisplayEvent(Ltv.PopupPlacementName.useSnailAfterFailPopup);
            Engine.Run(0.1f);
            // With the network off, the purchase event is dropped, so the popup display event is
            // the only one received.
            Application.NetworkAvailable = false;
            sender.SendInAppPurchasedEvent("no_ads");
            Engine.Run(0.1f);

            JObject ltvEvent = Assert.Single(LtvEvents());
            Assert.Equal("popup_display", (string)ltvEvent["event"]);
            Assert.Equal(sender._ltvInstallationIdProvider.GetInstallationId(), (string)ltvEvent["installation_id"]);
            Assert.Equal("use_snail_after_fail", (string)ltvEvent["params"]["placement"]);
        }
    }
}
