/*
 * Drives the shop end to end through the running app: each test starts Host, logs in or plays as
 * guest, clicks UI paths under the region map and waits frame by frame for server answers before
 * checking labels, the hint popup and captured console lines. Servers of the test's own answer
 * AppConfig's requests while they live; outside them, requests are refused, and Console output
 * shows this. Capture must come before the actions whose log lines are checked, and Release and
 * Host.Stop close every test, including after a failed assert.
 */
using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

public class ShopTests
{
    const string R = "UI Root/UIRegionMap/";
    const string Screen = R + "PaymentScreenPanel/PaymentScreen/";
    /// <summary>
    /// The Code element is filled by string.Format, so one template serves every refusal a test
    /// server hands out.
    /// </summary>
    const string Refusal = "<Errors><Error><Code>{0}</Code><Message>refused</Message></Error></Errors>";
    /// <summary>
    /// The Reference 4711 and the Credits of 2 reappear in the purchase URL and the credit check
    /// further down.
    /// </summary>
    const string UserXml = "<User><Reference>4711</Reference><Email>diver@example.org</Email><NickName>Diver</NickName>"
        + "<Credits>2</Credits><License><Reefs /></License><ProfileImage>ico_avatar</ProfileImage><AMV>20</AMV><Tank>12</Tank></User>";

    [Fact]
    public void UserOpensShopBuysPackPollIsRefusedVoucherRefusedRestoreFindsNothing()
    {
        Host.Start(null);
        AppConfig config = LogIn();
        StringWriter output = Capture();
        try
        {
            Act("click " + R + "Header/btn_shop");
            // Until gives up silently after its frame budget, so the assert that follows is what
            // reports a timeout.
            Until(() => output.ToString().Contains("getprices"));
            Assert.Equal("1 dive site ", Actions.Show(Screen + "singlespot_container/label_single_name")[0]);
            Assert.Contains("refused POST / (method getprices)", output.ToString());

            Act("click " + Screen + "packs_container/pack7_container/btn_buy");
            // The user's Reference, 4711, is sent both as Reference and as TransactionID.
            Assert.Contains("OpenURL: " + config.urlLicenseServerHttp + "/mpay24/startTransaction?Reference=4711&TransactionID=4711", output.ToString());
            Assert.Contains("&InAppProduct_Key=reefs.pack7&setlang=", output.ToString());
            EngineLoop.Focus(false);                     // the browser takes the focus; polling starts 8 s later
            Until(() => output.ToString().Contains("transactionStatus"));
            Assert.Contains("refused GET /mpay24/transactionStatus?TransactionID=4711", output.ToString());
            EngineLoop.Focus(true);                      // polling ends 5 s after the focus is back
            // Two equal windows of 300 frames: if the count of transactionStatus lines does not
            // grow across the second one, polling has stopped.
            Frames(300);
            int polls = Count(output.ToString(), "transactionStatus");
            Frames(300);
            Assert.Equal(polls, Count(output.ToString(), "transactionStatus"));
            // A refused status call must leave the pack unbought and the credits at the 2 given by
            // the login XML.
            Assert.Equal(0, Unibiller.GetPurchaseCount(Unibiller.GetPurchasableItemById("reefs.pack7")));
            Assert.Equal(2f, config.userCredits);

            Act("click " + Screen + "btn_voucher", "type " + R + "VoucherPanel/input_voucher SEA-2026",
                "click " + R + "VoucherPanel/btn_redeem");
            Until(() => HintText().StartsWith("The voucher"));
            Assert.Equal("The voucher could not be redeemed. ", HintText());

            // The hint is read right after the call with no Until, so restoring sets its text
            // within the call.
            InAppShopManager.GetInstance().RestoreTransactions();
            Assert.Equal("Your purchases have been restored. ", HintText());
        }
        finally { Release(output); Host.Stop(); }
    }

    [Fact]
    public void GuestBuyingOrRedeemingIsSentToRegistration()
    {
        // No LogIn here: the guest button on the login screen is the way in.
        Host.Start(null);
        StringWriter output = Capture();
        try
        {
            Act("click " + R + "LoginScreen/Container/btn_guest", "click " + R + "Header/btn_shop",
                "click " + Screen + "singlespot_container/btn_buy");
            // For a guest, Buy opens registration and closes the payment screen instead of
            // reaching the payment page.
            Assert.True(GameObject.Find(R + "RegisterScreen/ContainerRegister") != null);
            Assert.Null(GameObject.Find(Screen.TrimEnd('/')));
            Act("click " + R + "RegisterScreen/ContainerRegister/btn_cancel", "click " + R + "Header/btn_shop",
                "click " + Screen + "btn_voucher");
            Assert.True(GameObject.Find(R + "RegisterScreen/ContainerRegister") != null);
            Assert.Null(GameObject.Find(R + "VoucherPanel"));
            // Neither path may open a browser.
            Assert.DoesNotContain("OpenURL", output.ToString());
        }
        finally { Release(output); Host.Stop(); }
    }

    [Fact]
    public void EveryPriceOfTheServerAnswerIsShown()
    {
        Host.Start(null);
        AppConfig config = LogIn();
        using (new TestServer(config, request => "<Prices><Price>499</Price><Price>1299</Price><Price>2499</Price>"
                   + "<Price>4499</Price><Price>8999</Price><Price>12999</Price></Prices>"))
        {
            Act("click " + R + "Header/btn_shop");
            // The wait ends once the first price label has text; later asserts run after the
            // server is gone, reading what was already shown.
            Until(() => Actions.Show(Screen + "singlespot_container/label_price")[0] != "");
        }
        // Prices arrive in cents: 499 becomes €4.99, and 12999 fills the full pack label with
        // €129.99.
        Assert.Equal("€4.99", Actions.Show(Screen + "singlespot_container/label_price")[0]);
        Assert.Equal("€129.99", Actions.Show(Screen + "packs_container/center_container/full_pack_container/label_price")[0]);
        // The old price is twice the full pack price: 2 × 129.99 = 259.98.
        Assert.Equal("€259.98", Actions.Show(Screen + "packs_container/center_container/full_pack_container/label_old_price")[0]);
        Host.Stop();
    }

    [Fact]
    public void VoucherErrorCodesShowTheirTexts()
    {
        Host.Start(null);
        AppConfig config = LogIn();
        // The voucher panel stays open with input "X" across all five redeem attempts below.
        Act("click " + R + "Header/btn_shop", "click " + Screen + "btn_voucher", "type " + R + "VoucherPanel/input_voucher X");
        string[] texts = { "This voucher code is not valid. ", "This voucher has already been redeemed. ",
                           "This voucher has expired. ", "The voucher could not be redeemed. " };
        // Each code pairs with the text of the same index; 100 stands for any other refusal and
        // gets the general text.
        int[] codes = { 775, 776, 777, 100 };
        for (int i = 0; i < codes.Length; i++)
            using (new TestServer(config, request => string.Format(Refusal, codes[i])))
            {
                Act("click " + R + "VoucherPanel/btn_redeem");
                Until(() => HintText() == texts[i]);
                Assert.Equal(texts[i], HintText());
            }
        // With nothing listening on port 1, the request fails to connect rather than being
        // refused.
        config.licenseApiURL = "127.0.0.1:1";            // nobody answers there
        Act("click " + R + "VoucherPanel/btn_redeem");
        Until(() => HintText().StartsWith("No connection"));
        Assert.StartsWith("No connection to the server.", HintText());
        Host.Stop();
    }

    [Fact]
    public void CompletedPaymentWhoseCreditsFailReportsItemNotDelivered()
    {
        Host.Start(null);
        AppConfig config = LogIn();
        StringWriter output = Capture();
        try
        {
            // Only the status poll succeeds; the follow-up request is refused, so the payment
            // completes while the credits cannot be updated.
            using (new TestServer(config, request => request.Contains("transactionStatus") ? "Complete" : string.Format(Refusal, 100)))
            {
                Act("click " + R + "Header/btn_shop", "click " + Screen + "packs_container/pack3_container/btn_buy");
                EngineLoop.Focus(false);
                Until(() => HintText().StartsWith("Your credits"));
            }
            // The transaction id and the pack's item line are logged before delivery is known to
            // fail.
            Assert.Contains("GA item: 4711", output.ToString());
            Assert.Contains("/3 dive sites/reefs.pack3/Pack/", output.ToString());
            Assert.Contains("GA exception: PurchaseState=ItemNotDelivered;Item=reefs.pack3", output.ToString());
            Assert.StartsWith("Your credits could not be updated", HintText());
        }
        finally { Release(output); Host.Stop(); }
    }

    // ---- helpers

    /// <summary>The test's own login: a server of the test hands the User XML to AppConfig's login request.</summary>
    static AppConfig LogIn()
    {
        // Only the role flips to USER in the login callbacks; the test then runs ten more frames
        // before it starts clicking.
        AppConfig config = GameObject.Find("App Config").GetComponent<AppConfig>();
        LoginScreen login = GameObject.Find(R + "LoginScreen").GetComponent<LoginScreen>();
        using (new TestServer(config, request => request.Contains("method=login") ? UserXml : string.Format(Refusal, 100)))
        {
            config.HttpLoginRequest("diver@example.org", "already-encrypted", login.OnLoginSuccess, login.OnLoginError);
            Until(() => config.userRole == AppConfig.LoginStatus.USER);
        }
        Assert.Equal(AppConfig.LoginStatus.USER, config.userRole);
        Frames(10);
        return config;
    }

    static void Act(params string[] lines)
    {
        foreach (string line in lines) Actions.Run(line);
    }

    /// <summary>Frames at a few milliseconds each, so that answers of the servers come in between.</summary>
    static void Frames(int n)
    {
        // Each frame sleeps 3 ms, so 300 frames give the listener threads about a second of real
        // time at least.
        for (int i = 0; i < n; i++) { EngineLoop.Frame(); Thread.Sleep(3); }
    }

    static void Until(Func<bool> done)
    {
        // At most 2000 frames, which is at least 6 s of sleeping; a timeout returns quietly.
        for (int i = 0; i < 2000 && !done(); i++) Frames(1);
    }

    static string HintText()
    {
        return InAppShopManager.GetInstance().popUpHintText.text;
    }

    static int Count(string text, string part)
    {
        // Counts non-overlapping occurrences by the length removed: two "transactionStatus" (17
        // chars) remove 34 chars, 34 / 17 = 2. part must not be empty.
        return (text.Length - text.Replace(part, "").Length) / part.Length;
    }

    /// <summary>
    /// Holds the writer Capture replaced; Capture and Release must pair, since a second Capture
    /// would overwrite it.
    /// </summary>
    static TextWriter original;

    static StringWriter Capture()
    {
        StringWriter output = new StringWriter();
        original = Console.Out;
        // The synchronized wrapper lets engine and listener threads write log lines while the test
        // thread reads ToString.
        Console.SetOut(TextWriter.Synchronized(output));
        return output;
    }

    static void Release(StringWriter output)
    {
        Console.SetOut(original);
    }
}
